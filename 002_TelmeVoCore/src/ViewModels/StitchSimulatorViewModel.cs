using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Core.ViewModels
{
    /// <summary>
    /// The stitch simulator screen: the design's PESX, DST and pattern, the limits and output file
    /// of the stitching video, and its play state.
    /// </summary>
    public class StitchSimulatorViewModel : BaseViewModel
    {
        /// <summary>
        /// The frames of the stitching, (maxW, maxH, maxFrames) in; set by the editor before it
        /// opens the simulator.
        /// </summary>
        public static Func<int, int, int, (int width, int height, int actualFrameCount, byte[] firstFrame, IEnumerable<byte[]> frames)> GetFrames { get; set; }

        public string Pesx { get; set; }
        public string Dst { get; set; }
        public Pattern? PatternData { get; set; }

        public readonly int VideoMaxHeight = 720;
        public readonly int VideoMaxWidth = 720;
        /// <summary>
        /// 15 seconds at the video's 20 frames a second.
        /// </summary>
        public readonly int MaxFrameCount = 300;

        /// <summary>
        /// The video sits alone in its folder, which the video maker deletes and makes anew.
        /// </summary>
        public string OutVideoFilePath => Path.Combine(ICM.Resolve<IEnvironmentService>().CacheRootPath, EnvironmentServiceBase.EmbDrawMp4Path);

        public CancellationTokenSource CreateVideoToken { get; } = new();

        public CreateMP4Status? CreateMP4Status
        {
            get => createMP4Status;
            set
            {
                createMP4Status = value;
                NotifyPropertyChanged();
            }
        }
        private CreateMP4Status? createMP4Status;

        public bool Playing
        {
            get => playing;
            set
            {
                playing = value;
                NotifyPropertyChanged();
            }
        }
        private bool playing;

        public int CurrentPosition
        {
            get => currentPosition;
            set
            {
                currentPosition = value;
                NotifyPropertyChanged();
            }
        }
        private int currentPosition;

        /// <summary>
        /// Stops the video's making and playing.
        /// </summary>
        public override void Dispose()
        {
            CreateVideoToken.Cancel();
            base.Dispose();
        }
    }
}
