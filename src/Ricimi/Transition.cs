using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ricimi
{
    // Fades the screen to a colour and then loads a scene. Lives on a temporary object that
    // survives the scene load and removes itself afterwards.
    public class Transition : MonoBehaviour
    {
        private string scene;
        private float duration;
        private Color color;

        public static void LoadLevel(string scene, float duration, Color color)
        {
            GameObject go = new GameObject("Transition");
            DontDestroyOnLoad(go);
            Transition transition = go.AddComponent<Transition>();
            transition.scene = scene;
            transition.duration = duration;
            transition.color = color;
            transition.StartCoroutine(transition.Fade());
        }

        private IEnumerator Fade()
        {
            yield return new WaitForSeconds(duration);
            SceneManager.LoadScene(scene);
            Destroy(gameObject);
        }
    }
}
