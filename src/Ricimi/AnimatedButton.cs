using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Ricimi
{
    // A button that invokes onClick when it is clicked, only while the component is enabled.
    public class AnimatedButton : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled)
            {
                onClick.Invoke();
            }
        }
    }
}
