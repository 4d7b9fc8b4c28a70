using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameComponents
{
    /// <summary>
    /// An orthographically drawn, grid-based heads-up display element intended to ease the creation of menus and game-sensitive information overlays.  Supports alignment and positioning features.
    /// </summary>
    public class HUD
    {
        #region Alignment Structs
        /// <summary>
        /// A simple integer point struct
        /// </summary>
        public struct Vector2Int
        {
            public int X;
            public int Y;
            public Vector2Int(int newX, int newY)
            {
                X = newX;
                Y = newY;
            }
        }
        #endregion

        #region Field Objects
        /// <summary>
        /// A drawn section of a HUD containing info and a Rectangle object that represents it on the screen
        /// </summary>
        public abstract class Field
        {
            /// <summary>
            /// The Effect used in hardware drawing
            /// </summary>
            public Effect FieldEffect;
            /// <summary>
            /// The graphical size of the actual field
            /// </summary>
            public Rectangle DrawRect;
            /// <summary>
            /// The color of the field itself (multiplied by the image color and the color of any text)
            /// </summary>
            public Color DrawColor;
            /// <summary>
            /// Whether or not this field will respond to clicks.
            /// </summary>
            public bool Interactive;
            public abstract void Draw(SpriteBatch drawBatch);

            /// <summary>
            /// To prevent any to-be-drawn field from being displayed, set this to false.
            /// </summary>
            public bool IsVisible = true;
            /// <summary>
            /// Instantiates a new field
            /// </summary>
            /// <param name="newEffect">The Effect used in hardware drawing.</param>
            /// <param name="newDrawRect">The actual Rectangle area that the field takes up on screen.</param>
            /// <param name="newColor">The color of the field itself (multiplied by the image color and the color of any text).</param>
            /// <param name="isInteractive">Whether or not this field will register clicks on itself.</param>
            public Field(Effect newEffect, Rectangle newDrawRect, Color newColor, bool isInteractive)
            {
                DrawRect = newDrawRect;
                FieldEffect = newEffect;
                DrawColor = newColor;
                Interactive = isInteractive;
            }
        }
        /// <summary>
        /// A field with a customizable image and text overlay
        /// </summary>
        public class CustomField : Field
        {
            /// <summary>
            /// The width/height of the text. By default, this field will draw the title in the upper left with padding, as specified in CreateCustomField
            /// </summary>
            public Rectangle TitleRect;
            /// <summary>
            /// The image that the field uses when drawing
            /// </summary>
            public Texture2D Image;
            /// <summary>
            /// The font used when drawing any and all text.
            /// </summary>
            public SpriteFont Font;
            /// <summary>
            /// The phrase that will be drawn in the upper left of the CustomField's DrawRect
            /// </summary>
            public String Text;
            /// <summary>
            /// The color that the text will use when drawing.
            /// </summary>
            public Color TextColor;
            /// <summary>
            /// Instantiates a new CustomField
            /// </summary>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newDrawRect">The actual Rectangle area that the field takes up on screen.</param>
            /// <param name="newTitleRect">The graphical size of the title overlay, with no padding or drawn relationship to other visible objects.</param>
            /// <param name="newImage">The image that the field uses when drawing</param>
            /// <param name="newImageColor">The color that the image will draw with, which will be multiplied with TextColor and DrawColor.</param>
            /// <param name="newFont">The font used when drawing any and all text.</param>
            /// <param name="newText">The phrase that will be drawn in the upper left of the CustomField's DrawRect</param>
            /// <param name="newTextColor">The color that the text will use when drawing</param>
            /// <param name="isInteractive">Whether or not this field will register clicks on itself.</param>
            public CustomField(Effect newEffect, Rectangle newDrawRect, Rectangle newTitleRect, Texture2D newImage, Color newImageColor, SpriteFont newFont, String newText, Color newTextColor, bool isInteractive)
                : base(newEffect, newDrawRect, newImageColor, isInteractive)
            {
                TitleRect = newTitleRect;
                Image = newImage;
                Font = newFont;
                Text = newText;
                TextColor = newTextColor;
            }
            /// <summary>
            /// Basic drawing of a customField. Image followed by text. The image and text may be of different size or possess separate alignment. The image is drawn in its DrawRect,
            /// and the text is drawn over it starting from the upper-left corner of the TitleRect.
            /// </summary>
            /// <param name="drawBatch">SpriteBatch</param>
            public override void Draw(SpriteBatch drawBatch)
            {
                if (IsVisible)
                {
                    // The image fills DrawRect tinted by DrawColor; the text starts at TitleRect's
                    // top-left, and TitleRect's size does not clip it.
                    drawBatch.Draw(Image, DrawRect, DrawColor);
                    drawBatch.DrawString(Font, Text, new Vector2(TitleRect.X, TitleRect.Y), TextColor);
                }
            }
        }

        /// <summary>
        /// A field with a simple (non-customizable) image
        /// </summary>
        public class ImageField : Field
        {
            /// <summary>
            /// The image that the field uses when drawing
            /// </summary>
            public Texture2D Image;
            /// <summary>
            /// Instantiates a new ImageField
            /// </summary>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newDrawRect">The actual Rectangle area that the field takes up on screen.</param>
            /// <param name="newImage">The image that the field uses when drawing</param>
            /// <param name="newColor">The color that the image will draw with.</param>
            /// <param name="isInteractive">Whether or not this field will register clicks on itself.</param>
            public ImageField(Effect newEffect, Rectangle newDrawRect, Texture2D newImage, Color newColor, bool isInteractive)
                : base(newEffect, newDrawRect, newColor, isInteractive)
            {
                Image = newImage;
            }
            /// <summary>
            /// Basic drawing of an ImageField. Simple image drawing.
            /// </summary>
            /// <param name="drawBatch">SpriteBatch</param>
            public override void Draw(SpriteBatch drawBatch)
            {
                if (IsVisible)
                {
                    drawBatch.Draw(Image, DrawRect, DrawColor);
                }
            }
        }

        /// <summary>
        /// A basic text field
        /// </summary>
        public class TextField : Field
        {
            /// <summary>
            /// The font used when drawing any and all text.
            /// </summary>
            public SpriteFont Font;
            /// <summary>
            /// The phrase that will be drawn by this Text Field
            /// </summary>
            public String Text;
            /// <summary>
            /// Instantiates a new TextField
            /// </summary>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newDrawRect">The actual Rectangle area that the field takes up on screen.</param>
            /// <param name="newFont">The font used when drawing any and all text.</param>
            /// <param name="newText">The phrase that will be drawn in the upper left of the TextField's DrawRect</param>
            /// <param name="newColor">The color that the text will use when drawing; the color is multiplied by DrawColor</param>
            /// <param name="isInteractive">Whether or not this field will register clicks on itself.</param>
            public TextField(Effect newEffect, Rectangle newDrawRect, SpriteFont newFont, String newText, Color newColor, bool isInteractive)
                : base(newEffect, newDrawRect, newColor, isInteractive)
            {
                Font = newFont;
                Text = newText;
            }
            /// <summary>
            /// Basic drawing of a TextField. Simple text drawing.
            /// </summary>
            /// <param name="drawBatch">SpriteBatch</param>
            public override void Draw(SpriteBatch drawBatch)
            {
                if (IsVisible)
                {
                    // Only the top-left of DrawRect is used for drawing; its size matters for
                    // Click.
                    drawBatch.DrawString(Font, Text, new Vector2(DrawRect.X, DrawRect.Y), DrawColor);
                }
            }
        }
        #endregion

        #region Main HUD Data
        /// <summary>
        /// Draws the HUD based on the provided SpriteBatch
        /// </summary>
        private SpriteBatch hudBatch;
        /// <summary>
        /// Hidden data behind the drawable region of the HUD.
        /// </summary>
        private Rectangle hudRect;
        /// <summary>
        /// The level of border guaranteed between the HUD and its windows if alignment is specified
        /// </summary>
        public int Border;
        /// <summary>
        /// This value is referenced when drawing. Set it to false to cause the draw command to draw nothing.
        /// </summary>
        public bool IsVisible = true;
        /// <summary>
        /// The windows contained in the HUD
        /// </summary>
        private Dictionary<String, Window> dctWindows = new Dictionary<string, Window>();
        /// <summary>
        /// Instantiates a new HUD object
        /// </summary>
        /// <param name="newDrawBatch">The batch that provides the drawing context for the HUD</param>
        /// <param name="newRect">The graphical size of the HUD (using a viewport in conjunction with this will protect the game from the scope of the HUD)</param>
        /// <param name="newBorder">The default border value to use (#pixels delimiting the HUD boundary and the interior)</param>
        public HUD(SpriteBatch newDrawBatch, Rectangle newRect, int newBorder) { hudBatch = newDrawBatch; hudRect = newRect; Border = newBorder; }

        /// <summary>
        /// Access and manipulate the bounding rectangle of the entire HUD
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return hudRect;
            }
            set
            {
                foreach (string s in dctWindows.Keys)
                {
                    // Windows and fields move by the shift of the HUD's top-left corner; a change
                    // of width or height moves nothing. hudRect must still hold the old value
                    // here, so it is assigned last.
                    dctWindows[s].WndRect = new Rectangle(dctWindows[s].WndRect.X + value.X - hudRect.X, dctWindows[s].WndRect.Y + value.Y - hudRect.Y, dctWindows[s].WndRect.Width, dctWindows[s].WndRect.Height);
                    // FieldNames is a copy, so ModifyField writing back into the window's
                    // dictionary does not disturb this loop.
                    foreach (string t in dctWindows[s].FieldNames)
                    {
                        // The position overload of ModifyField also moves a CustomField's
                        // TitleRect by the same amount, so titles follow their fields.
                        dctWindows[s].ModifyField(t, new Vector2(dctWindows[s][t].DrawRect.X + (value.X - hudRect.X), dctWindows[s][t].DrawRect.Y + (value.Y - hudRect.Y)));
                    }
                }
                hudRect = value;
            }
        }
        #endregion

        #region Window Data
        /// <summary>
        /// Modify a window directly!
        /// </summary>
        /// <param name="windowName">Name of the window</param>
        /// <returns>The Window at the specified location</returns>
        public Window this[string windowName]
        {
            get
            {
                try
                {
                    return dctWindows[windowName];
                }
                catch
                {
                    // A missing name shows a message and returns a new 1×1 window that is not
                    // stored in the HUD, so changes made to it are lost.
                    MessageBox.Show(windowName + " is not present.");
                    return new Window(new Rectangle(0, 0, 1, 1), 0);
                }
            }
            //no set is provided- use CreateWindow
        }
        /// <summary>
        /// The display Window object that contains fields and takes up room within the HUD
        /// </summary>
        public class Window
        {
            /// <summary>
            /// Set to false to cut drawing out entirely
            /// </summary>
            public bool IsVisible;
            /// <summary>
            /// The screen-space Rect that this window spans.
            /// </summary>
            public Rectangle WndRect;
            /// <summary>
            /// Upon Window population, this border value is provided to any Field being added as its default DrawRect
            /// </summary>
            private int borderSize;
            /// <summary>
            /// Is LineTrack enabled? If so, new Fields will be drawn to the right of the last Field drawn, until a Newline or NewColumn operation is called
            /// </summary>
            private bool lineTrack;
            /// <summary>
            /// The size of the border to add to a line
            /// </summary>
            public int LineBorder;
            /// <summary>
            /// The most recently added fields Width and Height within Fields
            /// </summary>
            private Rectangle lastAdded;
            /// <summary>
            /// The current position to draw a new field/line
            /// </summary>
            private Vector2Int currentLine;
            /// <summary>
            /// A link between names and fields
            /// </summary>
            private Dictionary<string, Field> dctFields = new Dictionary<string, Field>();

            /// <summary>
            /// Instantiates a new Window object
            /// </summary>
            /// <param name="newRect">The area-based bounding rectangle of the Window</param>
            /// <param name="newBorder">The default border value (in pixels) that will be put between fields and/or the boundary</param>
            public Window(Rectangle newRect, int newBorder) { IsVisible = true; WndRect = newRect; borderSize = newBorder; lineTrack = false; currentLine = new Vector2Int(0, 0); lastAdded = new Rectangle(0, 0, 1, 1); LineBorder = 0; }

            /// <summary>
            /// If you make changes to the border value and don't align, your new border value will *only* affect fields who have been established AFTER changing it.
            /// </summary>
            public int Border
            {
                get
                {
                    return borderSize;
                }
                set
                {
                    borderSize = value;
                }
            }
            /// <summary>
            /// Modify any field directly by name!
            /// </summary>
            /// <param name="fieldName">Name of the field</param>
            /// <returns>The field at the index</returns>
            public Field this[string fieldName]
            {
                get
                {
                    try
                    {
                        return dctFields[fieldName];
                    }
                    catch
                    {
                        // A missing name returns a CustomField with no font, image or text that is
                        // not stored in the window; edits to it are lost.
                        MessageBox.Show(fieldName + " is not present.");
                        return new CustomField(null, new Rectangle(0, 0, 1, 1), new Rectangle(0, 0, 1, 1), null, Color.White, null, null, Color.White, false);
                    }
                    //Usually not what you want, though- generally, consider using ModifyField
                }
            }
            /// <summary>
            /// Get a list of names of items contained in this window
            /// </summary>
            public List<string> FieldNames
            {
                get
                {
                    // Returns a copy, so callers may change the window while looping over it.
                    return new List<string>(dctFields.Keys);
                }
            }
            /// <summary>
            /// Get the number of fields present in this window
            /// </summary>
            public int FieldCount
            {
                get
                {
                    return dctFields.Count;
                }
            }
            /// <summary>
            /// Turns out-flow mode on and off. Out-flow fields will push the border within the window until a new line or column is called. Otherwise the field will revert to the in-place alignment and possess no flow=0.
            /// </summary>
            public bool EnableLineTrack
            {
                get
                {
                    return lineTrack;
                }
                set
                {
                    lineTrack = value;
                    // Setting either value moves the cursor to the window's top-left corner inside
                    // the border, taken from WndRect at this moment, so later window moves do not
                    // carry the cursor along.
                    currentLine = new Vector2Int(WndRect.X + borderSize, WndRect.Y + borderSize);
                }
            }
            #endregion
            #region Window Functionality
            /// <summary>
            /// Performs alignment on two sets of bounding boxes.
            /// </summary>
            /// <param name="newHAlign">Where do you need the left-right position to be in-bounds?</param>
            /// <param name="newVAlign">Where do you need the up-down position to be in-bound?</param>
            /// <param name="outerBounds">The rectangle that newBounds will be boundaried to within.</param>
            /// <param name="intoBounds">The boundaried block.</param>
            /// <param name="newBorder">The amount of distance that may remain between outerBounds and intoBounds borders.</param>
            public void Align(Alignment newHAlign, Alignment newVAlign, Rectangle outerBounds, ref Rectangle intoBounds, int newBorder)
            {
                // Only X and Y are set; width and height stay. The border is used only by Min and
                // Max; None and Below take the outer edge, and the fraction cases centre
                // intoBounds on that fraction of the outer size. Values not listed leave the
                // coordinate unchanged.
                switch (newHAlign)
                {
                    case Alignment.None:
                        intoBounds.X = outerBounds.X;//nothing
                        break;
                    case Alignment.Below:
                        intoBounds.X = outerBounds.X;//like none, but may be used to inform a high-level reordering/draw algorithm
                        break;
                    case Alignment.Min:
                        intoBounds.X = outerBounds.X + newBorder;
                        break;
                    case Alignment.OneFourth:
                        // Example: outer X 0, width 800, inner width 200: OneFourth gives 100,
                        // OneThird 164 (0.33 × 800 − 100), Center 300, TwoThirds 428, ThreeFourths
                        // 500. The int cast truncates toward zero, and an inner box wider than
                        // these offsets gives negative ones.
                        intoBounds.X = outerBounds.X + (int)(0.25f * outerBounds.Width - 0.5f * intoBounds.Width);//one fourth
                        break;
                    case Alignment.OneThird:
                        intoBounds.X = outerBounds.X + (int)(0.33f * outerBounds.Width - 0.5f * intoBounds.Width);//one third
                        break;
                    case Alignment.Center:
                        intoBounds.X = outerBounds.X + (int)((outerBounds.Width - intoBounds.Width) * 0.5f);
                        break;
                    case Alignment.TwoThirds:
                        intoBounds.X = outerBounds.X + (int)(0.66f * outerBounds.Width - 0.5f * intoBounds.Width);//two thirds
                        break;
                    case Alignment.ThreeFourths:
                        intoBounds.X = outerBounds.X + (int)(0.75f * outerBounds.Width - 0.5f * intoBounds.Width);//three fourths
                        break;
                    case Alignment.Max:
                        // With the same sizes and border 10: 800 − 200 − 10 = 590, leaving the
                        // right edge 10 pixels inside.
                        intoBounds.X = outerBounds.X + outerBounds.Width - intoBounds.Width - newBorder;
                        break;
                    case Alignment.Above:
                        intoBounds.X = outerBounds.X + outerBounds.Width - intoBounds.Width;//like max without the border, but may be used to inform a high-level reordering/draw algorithm
                        break;
                    default: break; //undefined/undetermined
                }
                switch (newVAlign)
                {
                    case Alignment.None:
                        intoBounds.Y = outerBounds.Y;//nothing
                        break;
                    case Alignment.Below:
                        intoBounds.Y = outerBounds.Y;//like none, but may be used to inform a high-level reordering/draw algorithm
                        break;
                    case Alignment.Min:
                        intoBounds.Y = outerBounds.Y + newBorder;
                        break;
                    case Alignment.OneFourth:
                        intoBounds.Y = outerBounds.Y + (int)(0.25f * outerBounds.Height - 0.5f * intoBounds.Height);
                        break;
                    case Alignment.OneThird:
                        intoBounds.Y = outerBounds.Y + (int)(0.33f * outerBounds.Height - 0.5f * intoBounds.Height);
                        break;
                    case Alignment.Center:
                        intoBounds.Y = outerBounds.Y + (int)((outerBounds.Height - intoBounds.Height) * 0.5f);
                        break;
                    case Alignment.TwoThirds:
                        intoBounds.Y = outerBounds.Y + (int)(0.66f * outerBounds.Height - 0.5f * intoBounds.Height);
                        break;
                    case Alignment.ThreeFourths:
                        intoBounds.Y = outerBounds.Y + (int)(0.75f * outerBounds.Height - 0.5f * intoBounds.Height);
                        break;
                    case Alignment.Max:
                        intoBounds.Y = outerBounds.Y + outerBounds.Height - intoBounds.Height - newBorder;
                        break;
                    case Alignment.Above:
                        intoBounds.Y = outerBounds.Y + outerBounds.Height - intoBounds.Height;//like max without the border, but may be used to inform a high-level reordering/draw algorithm
                        break;
                    default: break; //undefined/undetermined
                }
            }
            /// <summary>
            /// (Node) Locate and Return the name of the element at the provided location/size and return it
            /// </summary>
            /// <param name="targetRect">The dimensions that define the point in space that you need to check.</param>
            /// <returns>The name of the first interactive element whose DrawRect intersects the given area.</returns>
            public String Click(Rectangle targetRect)
            {
                String selectedElement = null;
                // When interactive fields overlap, the first in the dictionary's enumeration order
                // wins; null is returned when none intersects.
                foreach (string s in dctFields.Keys)
                {
                    if (dctFields[s].Interactive)
                    {
                        if (targetRect.Intersects(dctFields[s].DrawRect))
                        {
                            selectedElement = s;
                            break;
                        }
                    }
                }
                return selectedElement;
            }
            #endregion
            #region Creating a Field
            /// <summary>
            /// Creates a new Field that has a graphical display level in conjunction with a numbered title at a specified alignment.
            /// </summary>
            /// <param name="newName">What we're going to call the field.</param>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newImage">An optional image to use with the field</param>
            /// <param name="newImageColor">An optional color overlay for the image</param>
            /// <param name="newPadding">Added height and width to the box produced by placing the text together with a field</param>
            /// <param name="newFont">The SpriteFont used to render the title.</param>
            /// <param name="newText">The text to go over the button.</param>
            /// <param name="alignH">Horizontal Title Alignment</param>
            /// <param name="alignV">Vertical Title Alignment</param>
            /// <param name="textAlignH">Horizontal Text Alignment</param>
            /// <param name="textAlignV">Vertical Text Alignment</param>
            public void CreateCustomField(string newName, Effect newEffect, Texture2D newImage, Color newImageColor, int newPadding, SpriteFont newFont, String newText, Color newTextColor, Alignment alignH, Alignment alignV, Alignment textAlignH, Alignment textAlignV, bool isInteractive)
            {
                // Size is the measured text plus newPadding once per axis, not per side. Example:
                // text 120 × 20 with padding 10 gives 130 × 30.
                Vector2 textSize = newFont.MeasureString(newText);
                //next: we have to make a drawRect for the button. This is where Vector2 conversions start to be important...
                Rectangle fieldRect = new Rectangle(currentLine.X, currentLine.Y, (int)textSize.X + newPadding, (int)textSize.Y + newPadding);

                // With LineTrack on, the field sits at the cursor and alignH and alignV are
                // ignored; the cursor then moves right by the width plus LineBorder. With it off,
                // the field is aligned in the window and the cursor stays put.
                if (lineTrack)
                {
                    currentLine.X += fieldRect.Width + LineBorder;
                }
                else
                {
                    Align(alignH, alignV, WndRect, ref fieldRect, borderSize);
                }
                // NewLine steps down by this height, and it is set even when LineTrack is off.
                lastAdded = fieldRect;
                Vector2 titleSize = newFont.MeasureString(newText);
                Rectangle titleRect = new Rectangle(0, 0, (int)titleSize.X, (int)titleSize.Y);
                // The title is aligned inside the field and keeps absolute screen coordinates,
                // since Draw uses its X and Y directly.
                Align(textAlignH, textAlignV, fieldRect, ref titleRect, borderSize);

                // Dictionary.Add throws ArgumentException for a name already in this window, so
                // names must be unique.
                dctFields.Add(newName, new CustomField(newEffect, fieldRect, titleRect, newImage, newImageColor, newFont, newText, newTextColor, isInteractive));
            }
            /// <summary>
            /// Creates a new Field that has a graphical display level in conjunction with a numbered title at a specified alignment.
            /// </summary>
            /// <param name="newName">What we're going to call the field.</param>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newImage">An optional image to use with the field</param>
            /// <param name="newImageColor">An optional color overlay for the image</param>
            /// <param name="newFont">The SpriteFont used to render the title.</param>
            /// <param name="newText">The text to go over the button.</param>
            /// <param name="alignH">Horizontal Title Alignment</param>
            /// <param name="alignV">Vertical Title Alignment</param>
            /// <param name="textAlignH">Horizontal Text Alignment</param>
            /// <param name="textAlignV">Vertical Text Alignment</param>
            public void CreateCustomField(string newName, Effect newEffect, Texture2D newImage, int newWidth, int newHeight, Color newImageColor, SpriteFont newFont, String newText, Color newTextColor, Alignment alignH, Alignment alignV, Alignment textAlignH, Alignment textAlignV, bool isInteractive)
            {
                //next: we have to make a drawRect for the button. This is where Vector2 conversions start to be important...
                Rectangle fieldRect = new Rectangle(currentLine.X, currentLine.Y, newWidth, newHeight);

                // Same placement rules as the padded overload, but the size is given rather than
                // measured from the text.
                if (lineTrack)
                {
                    currentLine.X += fieldRect.Width + LineBorder;
                }
                else
                {
                    Align(alignH, alignV, WndRect, ref fieldRect, borderSize);
                }
                lastAdded = fieldRect;
                Vector2 titleSize = newFont.MeasureString(newText);
                Rectangle titleRect = new Rectangle(0, 0, (int)titleSize.X, (int)titleSize.Y);
                Align(textAlignH, textAlignV, fieldRect, ref titleRect, borderSize);

                dctFields.Add(newName, new CustomField(newEffect, fieldRect, titleRect, newImage, newImageColor, newFont, newText, newTextColor, isInteractive));
            }
            /// <summary>
            /// Creates a Field with an image and alignment.
            /// </summary>
            /// <param name="newName">The Window's name for the field</param>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newImage">The image to use for drawing the field.</param>
            /// <param name="newWidth">Field's width.</param>
            /// <param name="newHeight">Field's height.</param>
            /// <param name="newColor">The color added to or multiplied with the image pixels.</param>
            /// <param name="alignH">Horizontal alignment</param>
            /// <param name="alignV">Vertical Alignment</param>
            public void CreateImageField(string newName, Effect newEffect, Texture2D newImage, int newWidth, int newHeight, Color newColor, Alignment alignH, Alignment alignV, bool isInteractive)
            {
                Rectangle fieldRect = new Rectangle(currentLine.X, currentLine.Y, newWidth, newHeight);
                // Same cursor rule as CreateCustomField: advance on LineTrack, align otherwise.
                if (lineTrack)
                {
                    currentLine.X += newWidth + LineBorder;
                }
                else
                {
                    Align(alignH, alignV, WndRect, ref fieldRect, borderSize);
                }
                lastAdded = fieldRect;
                dctFields.Add(newName, new ImageField(newEffect, fieldRect, newImage, newColor, isInteractive));
            }
            /// <summary>
            /// Creates a Field that draws simple text- you may still align, of course.
            /// </summary>
            /// <param name="newName">The name to give the field for later editing</param>
            /// <param name="newEffect">The Effect used in hardware drawing</param>
            /// <param name="newFont">The font to use in drawing</param>
            /// <param name="newText">The string to draw</param>
            /// <param name="newColor">The color added to or multiplied with the font pixels.</param>
            /// <param name="alignH">Horizontal alignment</param>
            /// <param name="alignV">Vertical Alignment</param>
            public void CreateTextField(string newName, Effect newEffect, SpriteFont newFont, String newText, Color newColor, Alignment alignH, Alignment alignV, bool isInteractive)
            {
                Vector2 textSize = newFont.MeasureString(newText);
                // The field is exactly the measured text size, which is also the area Click tests.
                Rectangle fieldRect = new Rectangle(currentLine.X, currentLine.Y, (int)textSize.X, (int)textSize.Y);
                if (lineTrack)
                {//special operation here...
                    currentLine.X += (int)textSize.X + LineBorder;
                }
                else
                {
                    Align(alignH, alignV, WndRect, ref fieldRect, borderSize);
                }
                lastAdded = fieldRect;
                dctFields.Add(newName, new TextField(newEffect, fieldRect, newFont, newText, newColor, isInteractive));
            }
            #endregion
            #region Drawing Window and Fields
            /// <summary>
            /// Draws all Fields within a Window.
            /// </summary>
            /// <param name="drawBatch">A reference to pass to each field's drawBatch in order to draw.</param>
            public void Draw(SpriteBatch drawBatch)
            {
                foreach (string s in dctFields.Keys)
                {
                    try
                    {
                        Field currentField = dctFields[s];
                        // Each field gets its own Begin/End pair so it can draw with its own
                        // Effect.
                        drawBatch.Begin(
                           SpriteSortMode.Immediate,
                           BlendState.AlphaBlend,
                           SamplerState.LinearClamp,
                           DepthStencilState.Default,
                           RasterizerState.CullCounterClockwise,
                           currentField.FieldEffect);
                        try
                        {
                            // Field visibility is checked inside each Draw, so Begin and End still
                            // run for hidden fields.
                            dctFields[s].Draw(drawBatch);
                        }
                        finally
                        {
                            // End in finally keeps a failing Draw from leaving the batch begun,
                            // which would make the next Begin throw.
                            drawBatch.End();
                        }
                    }
                    catch
                    {
                        // Any exception while drawing this field lands here, so the remaining
                        // fields still draw.
                        MessageBox.Show(s + " is not present.");
                    }
                }
            }
            #endregion
            #region Modifying Fields
            /// <summary>
            /// Resets the drawing and title alignment of a field in the event that the overall size of the field or title has been modified in a way that
            /// disrupts its uniform initial look or in the event that you wish to rearrange it.
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="alignH">The new horizontal alignment to use</param>
            /// <param name="alignV">The new vertical alignment to use</param>
            public void ModifyField(string fieldName, Alignment alignH, Alignment alignV)
            {
                try
                {
                    Field fieldToModify = dctFields[fieldName];
                    Point oldLocation = fieldToModify.DrawRect.Location;
                    // DrawRect is a field, not a property, so ref aligns the stored rectangle
                    // itself.
                    Align(alignH, alignV, WndRect, ref fieldToModify.DrawRect, borderSize);
                    // TitleRect moves by the same shift so the title keeps its place on the field;
                    // being a field, Offset changes the stored value rather than a copy.
                    if (fieldToModify is CustomField)
                        ((CustomField)fieldToModify).TitleRect.Offset(fieldToModify.DrawRect.Location - oldLocation);
                    // Field is a class, so the edits above already live in the dictionary; this
                    // stores the same object back.
                    dctFields[fieldName] = fieldToModify;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                }
            }
            /// <summary>
            /// Reset the colors used to draw a field
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newColor">The new color to use</param>
            public void ModifyField(string fieldName, Color newColor)
            {
                try
                {
                    Field fieldToModify = dctFields[fieldName];
                    fieldToModify.DrawColor = newColor;
                    dctFields[fieldName] = fieldToModify;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                } 
            }
            /// <summary>
            /// Reset the width and height of a field
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newWidth">The new width to use</param>
            /// <param name="newHeight">The new length to use</param>
            public void ModifyField(string fieldName, int newWidth, int newHeight)
            {
                try
                {
                    Field fieldToModify = dctFields[fieldName];
                    // Only the size changes; the position and any TitleRect stay as they were.
                    fieldToModify.DrawRect.Width = newWidth;
                    fieldToModify.DrawRect.Height = newHeight;
                    dctFields[fieldName] = fieldToModify;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                } 
            }
            /// <summary>
            /// Reset the effect used to draw a Field
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newEffect">The new Effect to use</param>
            public void ModifyField(string fieldName, Effect newEffect)
            {
                try
                {
                    Field fieldToModify = dctFields[fieldName];
                    fieldToModify.FieldEffect = newEffect;
                    dctFields[fieldName] = fieldToModify;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                }
            }
            /// <summary>
            /// Reset the image used in a Field
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newImage">The new image to use</param>
            public void ModifyField(string fieldName, Texture2D newImage)
            {
                try
                {
                    // CustomField is checked first because the ImageField cast below throws for
                    // it; a TextField ends in the catch and shows the message.
                    if (dctFields[fieldName] is CustomField)
                    {
                        ((CustomField)dctFields[fieldName]).Image = newImage;
                        return;
                    }
                    ImageField imageField = (ImageField)dctFields[fieldName];
                    imageField.Image = newImage;
                    dctFields[fieldName] = imageField;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                }
            }
            /// <summary>
            /// Manually sets the position of the DrawRect on the screen. Does not change the width or height. May interfere with a subsequent Align command; use modifyfield with an Alignment to do that.
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newPosition">The position to use in the upper left.</param>
            public void ModifyField(string fieldName, Vector2 newPosition)
            {
                try
                {
                    Field fieldToModify = dctFields[fieldName];
                    Point oldLocation = fieldToModify.DrawRect.Location;
                    // Fractions are cut off by the int cast.
                    fieldToModify.DrawRect.X = (int)newPosition.X;
                    fieldToModify.DrawRect.Y = (int)newPosition.Y;
                    if (fieldToModify is CustomField)
                        ((CustomField)fieldToModify).TitleRect.Offset(fieldToModify.DrawRect.Location - oldLocation);
                    dctFields[fieldName] = fieldToModify;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                }
            }
            /// <summary>
            /// Reset the text used in a field, and redefine that field's text (meaning the field will consume enough real space to draw the whole textfield.
            /// </summary>
            /// <param name="fieldName">The name of the field</param>
            /// <param name="newText">The new text to use</param>
            public void ModifyField(string fieldName, String newText)
            {
                try
                {
                    if (dctFields[fieldName] is CustomField)
                    {
                        CustomField customField = (CustomField)dctFields[fieldName];
                        // Only TitleRect's size follows the new text; its position and the field's
                        // DrawRect stay.
                        Vector2 titleSize = customField.Font.MeasureString(newText);
                        customField.TitleRect.Width = (int)titleSize.X;
                        customField.TitleRect.Height = (int)titleSize.Y;
                        customField.Text = newText;
                        return;
                    }
                    TextField textField = (TextField)dctFields[fieldName];
                    Vector2 newSize = textField.Font.MeasureString(newText);
                    // A TextField's DrawRect takes the new text size and keeps its top-left
                    // corner.
                    textField.DrawRect.Width = (int)newSize.X;
                    textField.DrawRect.Height = (int)newSize.Y;
                    textField.Text = newText;
                    dctFields[fieldName] = textField;
                }
                catch
                {
                    MessageBox.Show(fieldName + " is not present.");
                }
            }
            #endregion
            #region Out-flow based Fields (Columns and Lines)
            /// <summary>
            /// If LineTrack is enabled, calling NewColumn sets the current draw position back to the top of the window. Subsequent calls after a newline has been initiated will form a new column within a line, just not continuously
            /// on the same line until a NewLine call is made.
            /// </summary>
            public void NewColumn()
            {
                // Only Y resets; X stays, so the next field starts at the top at the current
                // horizontal position.
                currentLine.Y = WndRect.Y + borderSize;
            }
            /// <summary>
            /// Like NewColumn, but it adds to the current column instead of resetting to the top. Best to call BEFORE drawing the next field, of course!
            /// </summary>
            /// <param name="shiftColumnWidth">The size of the shift to the right</param>
            public void ShiftColumn(int shiftColumnWidth)
            {
                // Example: LineBorder 4 and a shift of 100 move the cursor 104 pixels right.
                currentLine.X += LineBorder + shiftColumnWidth;
            }
            /// <summary>
            /// If LineTrack is enabled, calling NewLine sets the current level to the height of the last added field, and resets drawing position to the left border
            /// </summary>
            public void NewLine()
            {
                currentLine.X = WndRect.X + borderSize;
                // Steps down by the last added field's height, not the tallest on the line; before
                // any field is added that height is 1. Example: LineBorder 4 after a 20-high field
                // moves down 24.
                currentLine.Y += LineBorder + lastAdded.Height;
            }
            /// <summary>
            /// Sometimes the tallest field on a line isn't the last one. To resolve, call NewLine as normal, but on every new field addition to that line, use
            /// the same value as passed here: the new tallest height for the whole line. No need to call this new version in order to fall start a new line after the close of a previous one.
            /// </summary>
            /// <param name="overrideLastHeight">The new tallest field height for the current line.</param>
            public void NewLine(int overrideLastHeight)
            {
                currentLine.X = WndRect.X + borderSize;
                // Same as NewLine, but steps down by the given height instead of the last field's.
                currentLine.Y += LineBorder + overrideLastHeight;
            }
            #endregion
            #region Removing Fields
            /// <summary>
            /// Remove an item from the Window by its name.
            /// </summary>
            /// <param name="fieldName">The field name.</param>
            public void RemoveField(string fieldName)
            {
                // A missing name does nothing; the cursor and lastAdded are not rolled back.
                dctFields.Remove(fieldName);
            }
            #endregion
        }
        #region Draw Methods
        /// <summary>
        /// Loops through Window objects
        /// </summary>
        public void Draw()
        {
            if (IsVisible)
            {
                foreach (string s in dctWindows.Keys)
                {
                    // Window.IsVisible is checked here, not in Window.Draw. Windows draw in
                    // dictionary enumeration order, later ones over earlier ones.
                    if (dctWindows[s].IsVisible)
                    {
                        dctWindows[s].Draw(hudBatch);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the objects in only one window.
        /// </summary>
        /// <param name="windowName">Name of the window</param>
        public void Draw(String windowName) { if (IsVisible) dctWindows[windowName].Draw(hudBatch); }
        #endregion
        #region Methods
        /// <summary>
        /// Creates a new Window at the specified location
        /// </summary>
        /// <param name="newName">Name of the window</param>
        /// <param name="newWidth">Width in pixels of the window</param>
        /// <param name="newHeight">Height in pixels of the window</param>
        /// <param name="newBorder">Default border in pixels provided to new fields that you add to this window</param>
        /// <param name="alignH">The alignment to make to the HUD boundaries</param>
        /// <param name="alignV">The alignment to make to the HUD boundaries</param>
        public void CreateWindow(String newName, int newWidth, int newHeight, int newBorder, Alignment alignH, Alignment alignV)
        {
            Window win = new Window(new Rectangle(0, 0, newWidth, newHeight), newBorder);
            // The window is placed inside the HUD using the HUD's Border; newBorder is the
            // window's own border for its fields.
            win.Align(alignH, alignV, hudRect, ref win.WndRect, Border);
            // Throws ArgumentException if the name is already taken.
            dctWindows.Add(newName, win);
        }
        #endregion
    }
    #region Alignment Enumeration
    /// <summary>
    /// Enumeration of alignment types available for displaying HUD items on the screen relative to other items or on-screen locations.
    /// </summary>
    public enum Alignment
    {
        None = 0,
        Below = 1,
        Min = 2,
        OneThird = 3,
        OneFourth = 4,
        Center = 5,
        TwoThirds = 6,
        ThreeFourths = 7,
        Max = 8,
        Above = 9,
        /// <summary>
        /// The upper-case names are aliases with the same values, so a switch on Alignment handles
        /// both spellings.
        /// </summary>
        NONE = None, BEFORE_LEFT = Below, LEFT = Min, AFTER_LEFT = OneThird, BEFORE_CENTER = OneFourth, CENTER = Center, AFTER_CENTER = TwoThirds, BEFORE_RIGHT = ThreeFourths, RIGHT = Max
    }
    /// <summary>
    /// Lists the acceptable types of fields for a HUD window.
    /// </summary>
    public enum FieldType
    {
        Button = 0,
        Image = 1,
        Text = 2
    }
    #endregion
}
