/*
 * Gives a UI element press feedback by tweening its scale with DOTween over 0.3 seconds: to 0.82
 * while a pointer holds it and back to 1 on release. isDown tracks the press, so re-entering
 * during a press shrinks the element again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;


public class ButtonScaleEff : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{

    private bool isDown = false;
    // Use this for initialization
    void Start()
    {}

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(0.82f, 0.82f, 0.82f), 0.3f);
        isDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
        isDown = false;

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving without a press snaps the scale to 1 at once; leaving during a press tweens back
        // to 1 but keeps isDown set.
        if (!isDown)
        {
            transform.localScale = Vector3.one;
            isDown = false;
        }
        else
        {
            transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
        }

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isDown)
        {
            transform.DOScale(new Vector3(0.82f, 0.82f, 0.82f), 0.3f);
        }
    }




}
