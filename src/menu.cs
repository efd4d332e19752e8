using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CutandRun
{
    /// <summary>
    /// A list of text items, one of them highlighted. Up and down move the highlight and wrap at
    /// either end; Game1 reads curMenuItem when A is pressed.
    /// </summary>
    public class menu
    {
        List<string> menuItems = new List<string>();
        List<Vector2> menuPositions = new List<Vector2>();
        Color normalColor;
        Color selectedColor;
        SpriteFont font;

        public int curMenuItem = 0;

        public menu(Color normal, Color selected, SpriteFont font)
        {
            normalColor = normal;
            selectedColor = selected;
            this.font = font;
        }

        public void addMenuItem(string text, Vector2 position)
        {
            menuItems.Add(text);
            menuPositions.Add(position);
        }

        public void selectNext()
        {
            curMenuItem = (curMenuItem + 1) % menuItems.Count;
        }

        public void selectPrev()
        {
            curMenuItem = (curMenuItem + menuItems.Count - 1) % menuItems.Count;
        }

        /// <summary>The items do not animate, so nothing changes from frame to frame.</summary>
        public void update(GameTime gameTime)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < menuItems.Count; i++)
            {
                spriteBatch.DrawString(font, menuItems[i], menuPositions[i],
                    i == curMenuItem ? selectedColor : normalColor);
            }
            spriteBatch.End();
        }
    }
}
