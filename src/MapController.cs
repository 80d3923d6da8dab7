/*
 * Lets the player pan and pinch-zoom a map that is larger than its canvas. A drag with any touch
 * count except two moves the map inside hard bounds. Releasing eases the map back inside bounds
 * inset by offsetX and offsetY. A two-finger drag changes the CanvasScaler's reference height,
 * raises a ZoomMapMessage and recomputes the bounds from the map and canvas sizes. Starting a drag
 * or a focus kills any running ease first.
 */
using DG.Tweening;
using Frictionless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private CanvasScaler scaler;

    public float offsetX;
    public float offsetY;
    public float time;
    public RectTransform canvas;

    private RectTransform _rectTransform;

    private float _width;
    private float _height;
    private float _minX;
    private float _maxX;
    private float _minY;
    private float _maxY;
    private Vector3 _pos;
    private float MIN_SIZE = 480f;
    private float MAX_SIZE = 900f;

    private RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = base.transform as RectTransform;
            }

            return _rectTransform;
        }
    }

    // Use this for initialization
    private void Start()
    {
        CalculateResolution();
    }

    public void FocusOnPosition(Transform pointInterest)
    {
        // The map is placed at the point's negated local position, so (200, -100) gives (-200,
        // 100). It is then eased within the inset bounds.
        rectTransform.DOKill();
        rectTransform.localPosition = pointInterest.localPosition * -1f;
        ClampOffsetPosition();
    }

    #region IBeginDragHandler,IDragHandler,IEndDragHandler

    public void OnBeginDrag(PointerEventData eventData)
    {
        rectTransform.DOKill();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (CheckZoomCondition())
        {
            ZoomPinch();
        }
        else
        {
            MoveDelta(eventData.delta);
            // A drag may reach into the inset margin, and OnEndDrag eases the map back out of it.
            ClampPosition();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        ClampOffsetPosition();
    }

    #endregion

    private void MoveDelta(Vector3 delta)
    {
        var rectTransform = this.rectTransform;
        // Scaling by canvas height / screen height keeps panning in step with the finger at any
        // zoom, e.g. a canvas 900 high on a 480-pixel screen moves 1.875 units per pixel.
        rectTransform.localPosition += delta * canvas.rect.height / Screen.height;
    }

    private void ClampPosition()
    {
        _pos = this.rectTransform.localPosition;
        _pos.Set(Mathf.Clamp(_pos.x, _minX, _maxX), Mathf.Clamp(_pos.y, _minY, _maxY), _pos.z);
        this.rectTransform.localPosition = _pos;
    }

    private void ClampOffsetPosition()
    {
        _pos = this.rectTransform.localPosition;
        // For example, _maxX 500 with offsetX 50 keeps x between -450 and 450.
        _pos.Set(Mathf.Clamp(_pos.x, _minX + offsetX, _maxX - offsetX),
            Mathf.Clamp(_pos.y, _minY + offsetY, _maxY - offsetY),
            _pos.z);
        rectTransform.DOLocalMove(_pos, time)
            .SetEase(Ease.OutBack);
    }

    private void CalculateResolution()
    {
        _width = rectTransform.rect.width;
        _height = rectTransform.rect.height;
        // Takes half the size difference: a map 2000 wide in a canvas 1000 wide gives x bounds of
        // -500 to 500.
        _maxX = _width / 2 - canvas.rect.width / 2;
        _minX = -_maxX;
        _maxY = _height / 2 - canvas.rect.height / 2;
        _minY = -_maxY;
    }


    #region Zoom

    private void ZoomPinch()
    {
        var touchZero = Input.GetTouch(0);
        var touchOne = Input.GetTouch(1);

        var prevTouchZeroPos = touchZero.position - touchZero.deltaPosition;
        var prevTouchOnePos = touchOne.position - touchOne.deltaPosition;

        float prevTouchDeltaMag = (prevTouchZeroPos - prevTouchOnePos).magnitude;

        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

        // Positive when the fingers close. Distances of 300 and then 250 raise a reference height
        // of 600 to 650, kept between 480 and 900.
        float deltaMagnitudeDif = prevTouchDeltaMag - touchDeltaMag;

        var referenceResolution = scaler.referenceResolution;
        scaler.referenceResolution = new Vector2(referenceResolution.x,
            Mathf.Clamp(referenceResolution.y + deltaMagnitudeDif, MIN_SIZE, MAX_SIZE));
        // ZoomSize runs from 1 at a height of 480 to 1.875 at 900.
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new ZoomMapMessage
        {
            ZoomSize = scaler.referenceResolution.y / MIN_SIZE
        });
        // The canvas size follows the reference resolution, so the bounds are recomputed and the
        // map is clamped again.
        CalculateResolution();
        ClampPosition();
    }

    private bool CheckZoomCondition()
    {
        return Input.touchCount == 2;
    }

    #endregion
}
