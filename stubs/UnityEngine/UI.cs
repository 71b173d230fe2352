// Stand-in for the game engine's (Unity's) UI components and pointer events: Text, Image, the
// pointer handler interfaces and PointerEventData.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public Font font = new Font();
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
