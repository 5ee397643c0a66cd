// Stand-in for Unity UI: an Image that keeps its sprite and colour.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
