// Stand-in for UnityEngine's Texture, Texture2D and Sprite: holders of their size and rectangle; no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Keeps the pivot as given; Unity's pivot property reads back in pixels.
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }
}
