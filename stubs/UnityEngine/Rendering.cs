// Stand-in for Unity's rendering side, which this project does not draw: Camera (the main camera,
// world and screen points are the same), Renderer with its Material, SpriteRenderer, Texture and
// RectTransformUtility. Written for this project.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera of the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (var root in Engine.Roots)
                {
                    var cam = root.TryGetComponent(out Camera c) ? c : null;
                    if (cam != null && cam.isActiveAndEnabled) return cam;
                }
                return null;
            }
        }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public void SetTexture(string propertyName, Texture value) { }
        public void SetColor(string propertyName, Color value) { }
    }

    public class Renderer : Component
    {
        Material materialInstance;
        public Material material { get => materialInstance ??= new Material(); set => materialInstance = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
    }
}
