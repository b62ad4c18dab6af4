/*
 * Holds the settings of one on-screen item, such as text, images, font, rotation, motion, RSS and
 * 3D orientation, as plain properties with defaults, plus a renderer slot, without being a Windows
 * Forms control. Dispose releases the font and background bitmap it holds, and ResolveUri looks
 * for a media file by trying a fixed order of folders.
 */
using System;
using System.Drawing;
using System.IO;
using Torrino.Shared.Common;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Video
{
    public class SharedVisualObject : IDisposable
    {
        private object _graphicsRenderer;

        /// <summary>
        /// Only this constructor sets a white background; the sized one leaves BackColor at
        /// Color.Empty.
        /// </summary>
        public SharedVisualObject()
        {
            BackColor = Color.White;
        }

        /// <summary>
        /// BackImage stores the image path only; no bitmap is loaded into BackgroundImage.
        /// </summary>
        public SharedVisualObject(string image, int width, int height)
        {
            BackImage = image;
            Size = new Size(width, height);
        }

        public Color BackColor { get; set; }
        public Bitmap BackgroundImage { get; set; }
        public Size Size { get; set; }

        public int DurationInSeconds { get; set; } = 0;

        public bool AutoResizeFont { get; set; } = true;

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

        public string Text { get; set; } = "";

        public int Channel { get; set; } = 0;

        public string Url { get; set; } = "";

        public int ZLocation { get; set; } = 0;

        public string BackImage { get; set; } = "";

        public string Rssurl { get; set; } = "";

        public string RssName { get; set; } = "";

        public VisualObjectType VisualType { get; set; } = VisualObjectType.None;

        /// <summary>
        /// Each instance creates its own 12-point Arial font, and Dispose releases whatever font is
        /// held here, so a font shared with other objects must not be assigned.
        /// </summary>
        public Font VisualFont { get; set; } = new Font("Arial", 12);

        public bool Transparent { get; set; } = false;

        public float Yaw { get; set; } = 0f;
        public float Pitch { get; set; } = 0f;
        public float Roll { get; set; } = 0f;

        public string MeshFile { get; set; } = "";

        public int ShadowDepth { get; set; } = 0;

        public Color ShadowColour { get; set; } = Color.Black;

        /// <summary>
        /// Errors while disposing are logged on channel 0 instead of thrown; VisualFont is disposed
        /// but not cleared, and Renderer is left alone.
        /// </summary>
        public void Dispose()
        {
            try
            {
                VisualFont?.Dispose();
                BackgroundImage?.Dispose();
                BackgroundImage = null;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(0, ex.Message, LogMode.Error, SourceThread.MediaPlayer);
            }
        }

        /// <summary>
        /// Returns the first existing file among the path as given, its file name in the
        /// application's media folder, in its images folder, and in the folder that holds altPath;
        /// otherwise the input comes back unchanged. For altPath C:\x\list.xml and a.png the last
        /// try is C:\x\a.png. A null fileNameAndPath makes Path.Combine throw.
        /// </summary>
        public string ResolveUri(string applicationPath, string fileNameAndPath, string altPath)
        {
            if (File.Exists(fileNameAndPath) == true)
                return fileNameAndPath;

            string path;
            path = Path.Combine(applicationPath, Folders.DirMedia, Path.GetFileName(fileNameAndPath));
            if (File.Exists(path) == true)
                return path;

            path = Path.Combine(applicationPath, Folders.DirImages, Path.GetFileName(fileNameAndPath));
            if (File.Exists(path) == true)
                return path;

            if (string.IsNullOrEmpty(altPath))
                return fileNameAndPath;

            path = Path.Combine(Path.GetDirectoryName(altPath), Path.GetFileName(fileNameAndPath));
            if (File.Exists(path) == true)
                return path;

            return fileNameAndPath;
        }

        public Size SourceSize { get; set; }

        /// <summary>
        /// Holds any renderer object for this item; Dispose does not release it.
        /// </summary>
        public object Renderer
        {
            get => _graphicsRenderer;
            set => _graphicsRenderer = value;
        }
    }
}
