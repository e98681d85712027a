using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Foundation;

public class CheckeredBg : MonoBehaviour 
{
    [SerializeField]
    private RawImage _rawImage;

    // Use this for initialization
    void Awake()
    {
        if( _rawImage == null)
        {
            _rawImage = GetComponent<RawImage>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        Rect uv = _rawImage.uvRect;
        uv.y = (uv.y + Director.DeltaTime / 16) % 1f;
        _rawImage.uvRect = uv;
    }
}
