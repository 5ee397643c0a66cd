// Stand-in for Unity's sprite rendering and camera: keeps the values that scripts set, draws nothing.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9, orthographicSize = 3;

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.AllObjects)
                {
                    var c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c && c.enabled)
                        return c;
                }
                return null;
            }
        }
    }
}
