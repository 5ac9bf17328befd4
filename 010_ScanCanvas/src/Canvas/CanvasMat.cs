/*
 * Keeps, for each mat type, an SVG picture loaded from an embedded assembly resource together with
 * margins in SC units. It draws the picture for the current type onto a SkiaSharp canvas, scaled
 * to the mat's outer size. CanvasBack owns one instance. It calls CreateMat with a null canvas to
 * record the type only, or with a real canvas to draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ScanCanvas.Structures;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Matrix = SkiaSharp.SKMatrix;
using Rect = ScanCanvas.Structures.Rect;
using Util = ScanCanvas.Skia.Util;

namespace ScanCanvas.Canvas {
	public class CanvasMat {
		private class CanvasMatConfig {
			internal SKPicture Brush { get; }
			internal double MarginX { get; }
			internal double MarginY { get; }

			internal CanvasMatConfig(SKPicture brush, double marginX, double marginY) {
				Brush = brush;
				MarginX = marginX;
				MarginY = marginY;
			}
		}

		/// <summary>
		/// Holds one entry per type; AddMat replaces any existing entry.
		/// </summary>
		private readonly Dictionary<CanvasMatType, CanvasMatConfig> canvasMatConfig = new Dictionary<CanvasMatType, CanvasMatConfig>();
		private CanvasBack mBack;

		/// <summary>
		/// 41.5 mm and 111 mm in SC units, recomputed on each read. They are used when AddMat gets
		/// no margins and when GetMatBackSize finds no config.
		/// </summary>
		public static double MAT_MARGIN_X => Geometry.UnitConverter.MMToSC(41.5);
		public static double MAT_MARGIN_Y => Geometry.UnitConverter.MMToSC(111);

		public void AddMat(CanvasMatType type, string filename, string resourceName) {
			// The default margins are already in SC, so passing Unit.SC keeps them unchanged.
			AddMat(type, filename, resourceName, MAT_MARGIN_X, MAT_MARGIN_Y, Geometry.UnitConverter.Unit.SC);
		}

		public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, Geometry.UnitConverter.Unit unit, UriKind uriKind = UriKind.Relative) {
			if (canvasMatConfig.ContainsKey(type)) {
				canvasMatConfig.Remove(type);
			}

			var brush = GetMatSvgFromResource(filename, resourceName);
			// Margins are converted from the given unit into SC before they are stored. A failed
			// load stores a null brush, and CreateMat then draws nothing.
			canvasMatConfig.Add(type, new CanvasMatConfig(brush, Geometry.UnitConverter.ToSC(marginX, unit), Geometry.UnitConverter.ToSC(marginY, unit)));
		}

		/// <summary>
		/// Any exception while loading the assembly, opening the resource or parsing the SVG
		/// produces null.
		/// </summary>
		private SKPicture GetMatSvgFromResource(string filename, string resourceName) {
			try {
				var assembly = Assembly.Load(filename);
				using (Stream resItem = assembly.GetManifestResourceStream(resourceName)) {
					SKSvg svg = new SKSvg();
					return svg.Load(resItem);
				}
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Adds the margins to the mat size. Given a 300 by 200 size with no config, the result is
		/// 300 + MAT_MARGIN_X by 200 + MAT_MARGIN_Y.
		/// </summary>
		public DoubleSize GetMatBackSize(CanvasMatType type, ICanvasBack back) {
			var size = CanvasSizeInfo.GetMatSize(type, back);
			// A zero width or height makes the product zero, so an unsized mat is returned without
			// margins.
			if (size.W * size.H == 0) {
				// サイズが決まっていないので何もしない
				return size;
			}

			CanvasMatConfig config;
			if (!canvasMatConfig.TryGetValue(type, out config)) {
				size.W += MAT_MARGIN_X;
				size.H += MAT_MARGIN_Y;
				return size;
			}
			size.W += config.MarginX;
			size.H += config.MarginY;
			return size;
		}

		public CanvasMatType Type { get; private set; }
		public bool Visible { get; set; }

		public bool ContainsMatConfig(CanvasMatType type) {
			return canvasMatConfig.ContainsKey(type);
		}

		public CanvasMat(CanvasBack back) {
			mBack = back;
			Visible = true;
		}

		/// <summary>
		/// Type is recorded even when nothing is drawn. The config is looked up by the type that
		/// CanvasSizeInfo.GetMatType resolves.
		/// </summary>
		public void CreateMat(CanvasMatType type, SKCanvas canvas) {
			Type = type;
			if (canvas == null || !Visible) {
				return;
			}

			CanvasMatConfig matConf;
			if (!canvasMatConfig.TryGetValue(CanvasSizeInfo.GetMatType(Type, mBack), out matConf) || matConf.Brush == null) {
				return;
			}

			var size = GetMatBackSize(Type, mBack);
			// Uses one factor for both axes to keep the picture's aspect ratio. An outer width of
			// 2000 over a picture 500 wide gives a scale of 4.
			double scale = size.W / matConf.Brush.CullRect.Width;
			var stateCount = canvas.Save();
			// Scales, then shifts the picture up and left by half of each margin.
			Util.Concat(canvas, Matrix.CreateScaleTranslation((float)scale, (float)scale, -(float)matConf.MarginX / 2f, -(float)matConf.MarginY / 2f));
			canvas.DrawPicture(matConf.Brush);
			// Restores the saved state so the mat transform does not affect later drawing.
			canvas.RestoreToCount(stateCount);
		}
	}
}
