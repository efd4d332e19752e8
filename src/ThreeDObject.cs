using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CutandRun
{
    /// <summary>A model with its position, rotation in radians and scale, drawn by DrawThreeDObject.</summary>
    public class ThreeDObject
    {
        public Model model;
        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 1.0f;
    }
}
