/*
 * Loads the scene named in the inspector through Transition.LoadLevel when PerformTransition is
 * called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace Ricimi
{
    // This class is in charge of starting the transition between the scene where it's placed and the scene
    // associated with it in the inspector. Hence this script should be placed in the scene preceding the
    // transition scene.
    public class SceneTransition : MonoBehaviour
    {
        public int selectedLevelNum = 0;
        public string scene = "<Insert scene name>";
        public float duration = 1f;
        public Color color = Color.black;

        public void PerformTransition()
        {
            Transition.LoadLevel(scene, duration, color);
        }
    }
}
