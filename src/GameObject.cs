using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CutandRun
{
    /// <summary>A sprite with its position, rotation and draw origin, the sprite's centre.</summary>
    public class GameObject
    {
        public Texture2D sprite;
        public Vector2 position;
        public float rotation;
        public Vector2 center;

        public GameObject(Texture2D loadedTexture)
        {
            sprite = loadedTexture;
            center = new Vector2(sprite.Width / 2f, sprite.Height / 2f);
        }
    }
}
