// Stand-in for UnityEngine.Gizmos and UnityEngine.GUI: editor and immediate-mode drawing, which does nothing here.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }
}
