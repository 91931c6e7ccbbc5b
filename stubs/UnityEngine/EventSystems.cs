// Stand-in for Unity's event system interfaces (UnityEngine.EventSystems): the host sends pointer
// enter, exit and click to the components of an object that implement them; no input is read.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
