/*
 * A PictureBox control carrying the same display settings as the plain shared object, such as
 * text, images, font, rotation, motion, RSS, 3D orientation and shadow, so an item can sit on a
 * form. Its dispose override releases the font and background image before the base control's own
 * cleanup, and ResolveUri looks for a media file in a fixed order of folders.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrino.Shared.Common;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Video
{
    public sealed class VisualObject : PictureBox
    {
        private object _graphicsRenderer;

        #region Properties

        public int DurationInSeconds { get; set; } = 0;

        public bool AutoResizeFont { get; set; } = true;

        public Size SourceSize { get; set; } = new Size(0, 0);

        public Point RotationCentre { get; set; } = new Point(0, 0);
        public float RotationAngle { get; set; } = 0;

        public MotionDirection Motion { get; set; } = MotionDirection.None;

        public JustifyText Justify { get; set; } = JustifyText.Centre;

        public bool PrimaryVideo { get; set; } = false;

        public bool Transformed { get; set; } = false;

        public float RssSpeed { get; set; } = 5;

        public string Description { get; set; } = "";

        public bool Mute { get; set; } = false;

        public string Video { get; set; } = "";

        public string Device { get; set; } = "";

        /// <summary>
        /// Overriding Text with an auto-property keeps the value in this class, so it never reaches
        /// the base Control's Text.
        /// </summary>
        public override string Text { get; set; } = "";

        public int Channel { get; set; } = 0;

        public string Url { get; set; } = "";

        public int ZLocation { get; set; } = 0;

        public string BackImage { get; set; } = "";

        public string Rssurl { get; set; } = "";

        public string RssName { get; set; } = "";

        public VisualObjectType VisualType { get; set; } = VisualObjectType.None;

        /// <summary>
        /// Each control creates its own font, and disposing the control disposes whatever font is
        /// held here, so a shared font must not be assigned.
        /// </summary>
        public Font VisualFont { get; set; } = new Font("Arial", 12);

        public bool Transparent { get; set; } = false;
        
        public float Yaw { get; set; } = 0f;
        public float Pitch { get; set; } = 0f;
        public float Roll { get; set; } = 0f;
        
        public string MeshFile { get; set; }= "";

        public int ShadowDepth { get; set; } = 0;

        public Color ShadowColour { get; set; } = Color.Black;

        #endregion

        #region Constructors

        public VisualObject()
        {
            BackColor = Color.White;
        }

        /// <summary>
        /// Size is the control's own size, so this resizes the PictureBox; BackImage is only a
        /// path, and BackColor is not set to white here.
        /// </summary>
        public VisualObject(string image, int width, int height)
        {
            BackImage = image;
            Size = new Size(width, height);
        }

        #endregion

        /// <summary>
        /// Runs however the control is disposed, through IDisposable or a parent container too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                VisualFont?.Dispose();
                BackgroundImage?.Dispose();
                // Clearing the property leaves the base control with no reference to the bitmap
                // just disposed.
                BackgroundImage = null;
            }
            catch (System.Exception ex)
            {
                LogWriter.WriteLine(0, ex.Message, LogMode.Error, SourceThread.MediaPlayer);
            }

            // Called after the own cleanup and outside the try, so the base control is disposed
            // even when releasing the font or image failed.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unlike the shared object's version, a null name returns null without reaching
        /// Path.Combine, and altPath is used as a folder itself, so for altPath C:\x and a.png the
        /// last try is C:\x\a.png; if nothing exists the input comes back unchanged.
        /// </summary>
        public string ResolveUri(string applicationPath, string fileNameAndPath, string altPath)
        {
            if (File.Exists(fileNameAndPath) == true)
                return fileNameAndPath;

            if (fileNameAndPath != null)
            {
                var path = Path.Combine(applicationPath, Folders.DirMedia, Path.GetFileName(fileNameAndPath));
                if (File.Exists(path) == true)
                    return path;

                path = Path.Combine(applicationPath, Folders.DirImages, Path.GetFileName(fileNameAndPath));
                if (File.Exists(path) == true)
                    return path;

                if (string.IsNullOrEmpty(altPath))
                    return fileNameAndPath;

                path = Path.Combine(altPath, Path.GetFileName(fileNameAndPath));
                if (File.Exists(path) == true)
                    return path;
            }

            return fileNameAndPath;
        }

        /// <summary>
        /// Holds any renderer object for this control; disposing the control does not release it.
        /// </summary>
        public object Renderer
        {
            get => _graphicsRenderer;
            set => _graphicsRenderer = value;
        }
    }
}
