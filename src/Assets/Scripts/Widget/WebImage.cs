using UnityEngine;

/// <summary>
/// Shows on target the image downloaded from url.
/// </summary>
public class WebImage : MonoBehaviour
{
    public UITexture target;

    private string _url;

    public string url
    {
        set
        {
            _url = value;
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string requested = value;
            GameUtils.ExecQuery(requested, delegate(object data)
            {
                // destroyed meanwhile, or another url set since
                if (this == null || requested != _url)
                {
                    return;
                }

                Texture texture = data as Texture;
                if (texture == null)
                {
                    Log.Error("Can not load image: " + requested);
                    return;
                }

                if (target == null)
                {
                    target = GetComponent<UITexture>();
                }
                if (target != null)
                {
                    target.mainTexture = texture;
                }
            }, BGHttpRequest.RequestType.IMAGE, true);
        }
    }
}
