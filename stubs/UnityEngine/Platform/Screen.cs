// Stand-in for UnityEngine's Screen, Resolution and FullScreenMode (no display: the host sets the monitor's resolutions; SetResolution updates the state).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        private static Resolution[] s_resolutions = { Res(1280, 720), Res(1600, 900), Res(1920, 1080) };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>The monitor's resolutions, ascending (smallest first) as Unity lists them.</summary>
        public static Resolution[] resolutions => (Resolution[])s_resolutions.Clone();

        /// <summary>
        /// This stub always gives the largest listed resolution; Unity gives the display's current
        /// mode, which can be smaller.
        /// </summary>
        public static Resolution currentResolution => s_resolutions[s_resolutions.Length - 1];

        /// <summary>Host extra: the monitor's resolutions; sorted ascending. Also sets the window to the largest, full screen.</summary>
        public static void SetResolutions(params Resolution[] _resolutions)
        {
            if (_resolutions == null || _resolutions.Length == 0)
            {
                throw new ArgumentException("at least one resolution is needed");
            }
            s_resolutions = _resolutions.OrderBy(r => r.width).ThenBy(r => r.height).ToArray();
            SetResolution(currentResolution.width, currentResolution.height, FullScreenMode.FullScreenWindow);
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        /// <summary>
        /// This stub changes width and height at once; Unity applies a resolution switch only when
        /// the current frame is finished.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        private static Resolution Res(int _width, int _height) => new Resolution { width = _width, height = _height };
    }
}
