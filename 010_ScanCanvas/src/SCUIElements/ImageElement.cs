/*
 * Puts an image on the canvas and keeps its placement as matrices that are pushed into an
 * ImageShape for drawing, hit testing and bounds. The element's own transform is kept before
 * rotation, and the owner form's rotation is applied after it to give the actual transform.
 * Changing either the stored transform or the temporary stretch transform rebuilds the shape
 * through UpdateFigureView, UpdateToActualFigure and UpdateImage. A stretch must run in order:
 * BeginStretch captures the actual transform, StretchByRate adds scaling to it, and one of the
 * EndStretch overloads keeps or drops the result and clears it. The original base64 string stays
 * in ImageCacheManager under an index, and SVG export and cloning read it from there.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Selection;
using ScanCanvas.Skia;
using SkiaSharp;
using Matrix = ScanCanvas.Geometry.Matrix;
using Rect = ScanCanvas.Structures.Rect;

namespace ScanCanvas.SCUIElements
{
    public class ImageElement : SCUIElement
    {
        /// <summary>
        /// An `as` cast, so this is null if the base shape is not an ImageShape.
        /// </summary>
        private ImageShape mShape { get => shape as ImageShape; }
        /// <summary>
        /// Set once in the constructor and used to read the original base64 and URI back from
        /// ImageCacheManager.
        /// </summary>
        private readonly int imageIdx;
        /// <summary>
        /// Caches the encoded modified image; an empty string means it has not been encoded yet.
        /// </summary>
        private string base64ImageModify = string.Empty;
        public override bool IsImage => true;
        public override string Base64Image => ImageCacheManager.GetBase64Image(imageIdx);
        public string Base64ImageModify
        {
            get
            {
                if (!string.IsNullOrEmpty(base64ImageModify))
                    return base64ImageModify;
                // When ImageModify is null the original base64 is returned and nothing is cached,
                // so the next call checks again.
                var imageData = mShape.ImageModify?.Encode();
                if (imageData is null) return Base64Image;
                return base64ImageModify = Convert.ToBase64String(imageData.ToArray());
            }
        }
        public override string ImageUri => ImageCacheManager.GetImageUri(imageIdx);
        public SKMatrix MatrixModify { get => mShape.AffineTransformModify; }
        public override string Base64ThumbnailImage { get => ""; }
        public override string Base64ImageTransformed { get => Base64Image; }
        public override string Effect
        {
            get => mShape.Effect;
            set => mShape.Effect = value;
        }
        public override int Opacity
        {
            get => mShape.Opacity;
            set => mShape.Opacity = value;
        }
        public override Figure.AiTransformParameter AiTransformParameter
        {
            get => mShape.AiTransformParameter;
            set => mShape.AiTransformParameter = value;
        }


        /// <summary>
        /// Maps image pixels to the canvas before the owner's rotation; identity until a matrix is
        /// set.
        /// </summary>
        private SKMatrix transformGroupBeforeRotate = SKMatrix.Identity;
        public SKMatrix TransformGroupBeforeRotate
        {
            get
            {
                return transformGroupBeforeRotate;
            }
            set
            {
                transformGroupBeforeRotate = value;
                UpdateFigureView();
            }
        }

        /// <summary>
        /// Holds the working transform during a stretch; while it is not SKMatrix.Empty,
        /// UpdateToActualFigure draws with it instead of the actual transform.
        /// </summary>
        private SKMatrix tempTransform;
        private SKMatrix TempTransform
        {
            get => tempTransform;
            set
            {
                tempTransform = value;
                UpdateFigureView();
            }
        }

        public override PathSegmentCollections Figures
        {
            get
            {
                // The rectangle is the unrotated bounds, wrapped in a RotatedRect with the angle
                // taken from mFreeForm.
                return PathSegmentCollections.FromRect(new RotatedRect(GetBounds(), ((IScanCanvasObject)mFreeForm).Angle).Rect);
            }
        }

        public override PathSegmentCollections ActualFigures
        {
            get
            {
                // The full image rectangle in pixels is mapped by the actual transform, so with
                // rotation the result is a turned quadrilateral, not an axis-aligned box.
                var rect = new Rect(0, 0, mShape.ImageSize.Width, mShape.ImageSize.Height);
                var transform = GetActualTransform();
                return PathSegmentCollections.FromRect(rect).TransformBy(Util.ToMatrix(transform));
            }
        }

        /// <summary>
        /// FromBase64 may rewrite base64Image through its ref parameter, so the cache index is
        /// looked up with the rewritten string.
        /// </summary>
        public ImageElement(IManager manager, string base64Image) : base(manager, ImageShape.FromBase64(ref base64Image))
        {
            imageIdx = ImageCacheManager.GetImage(base64Image);
        }

        public override Rect GetBounds()
        {
            return GetBounds(TransformGroupBeforeRotate);
        }

        public override Rect GetActualBounds()
        {
            var transform = GetActualTransform();
            return GetBounds(transform);
        }

        private Rect GetBounds(SKMatrix transform)
        {
            // Maps the image rectangle (0, 0, width, height) through the given transform.
            return Geometry.Matrix.TransformBy(Util.ToRect(mShape.ImageRect), Util.ToMatrix(transform));
        }

        /// <summary>
        /// Rotation and move sessions keep no state here: the actual transform picks up the owner's
        /// rotation, and moves arrive through InnerMoveBy.
        /// </summary>
        public override void RotateBy(bool isRotating, double rotatedAngle, Structures.DoublePoint centerPoint)
        {
        }

        public override void BeginRotate(bool isRotating, bool isStretching, bool isMoving)
        {
        }

        public override void EndRotate()
        {
        }

        public override void BeginMoving(bool isRotating, bool isStretching, bool isMoving)
        {
        }

        public override void EndMoving()
        {
        }

        public override void BeginStretch(bool isRotating, bool isStretching, bool isMoving)
        {
            // The captured transform includes the rotation, so StretchByRate can undo and redo the
            // rotation about the shape's center.
            TempTransform = GetActualTransform();
        }

        public override void EndStretch(double rotationAngle, Structures.DoublePoint center)
        {
            // The stretched transform already holds the rotation, so it is turned back about the
            // given center to give the transform before rotation.
            TransformGroupBeforeRotate = TempTransform.PostConcat(SKMatrix.CreateRotationDegrees((float)-rotationAngle, (float)center.X, (float)center.Y));
            // Resetting to Empty makes UpdateToActualFigure fall back to GetActualTransform.
            TempTransform = SKMatrix.Empty;
        }

        public override void EndStretch()
        {
            // Drops the working transform without copying it into the stored transform, so scaling
            // collected by the rotation-aware StretchByRate is lost.
            TempTransform = SKMatrix.Empty;
        }

        public override PathSegmentCollections GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving)
        {
            // A clone is returned so callers cannot change the figures that were built.
            return Figures.Clone();
        }

        public override Matrix GetMatrixValue()
        {
            return new Matrix(Util.ToMatrix(TransformGroupBeforeRotate));
        }

        public override void InnerMoveBy(double dx, double dy, bool isStretching, bool isMoving)
        {
            TranslateImage(dx, dy);
        }

        private void TranslateImage(double x, double y)
        {
            // Post-concatenated, so the shift is in canvas space: with dx 10, a pixel that was
            // drawn at (x, y) now lands at (x + 10, y).
            SetTransform(SKMatrix.CreateTranslation((float)x, (float)y));
        }

        public override void SetMatrixTransform(Matrix matrix, bool dpiAware = true)
        {
            // Replaces the stored transform; ApplyMatrixTransform composes with it instead.
            TransformGroupBeforeRotate = Util.ToSKMatrix(matrix);
        }
        /// <summary>
        /// 圖片Hack by SKMatrix中Translate參數隨scale影響需由除以scale計算
        /// </summary>
        public void SetMatrixTransformModify(Matrix matrix)
        {
            // Trace with Scale s and matrix M: the stored transform becomes M·Scale(1/s), and
            // UpdateOriginalSKMatrix multiplies Scale(s) back in, so AffineTransformModify ends as
            // the owner rotation applied to M alone.
            TransformGroupBeforeRotate = Util.ToSKMatrix(matrix)
                                              .PreConcat(SKMatrix.CreateScale(1f / mShape.Scale, 1f / mShape.Scale));
        }

        public override void ApplyMatrixTransform(Matrix matrix)
        {
            SetTransform(Util.ToSKMatrix(matrix));
        }

        public override void StretchByRate(double scaleX, double scaleY, Structures.DoublePoint fixPoint, double rotationAngle)
        {
            // Needs TempTransform to have been set by BeginStretch, because the center is taken
            // from the bounds under it.
            var center = GetBounds(TempTransform).CenterPoint;
            // The fixed point is turned back by the angle so the scale runs along the image's own
            // axes rather than the canvas axes.
            var point = Utils.IsEqual(rotationAngle, 0) ? fixPoint : fixPoint.RotateAround(-rotationAngle, center);
            if (!Utils.IsEqual(rotationAngle, 0))
            {
                TempTransform = TempTransform.PostConcat(SKMatrix.CreateRotationDegrees((float)-rotationAngle, (float)center.X, (float)center.Y)); //绕图形旋转中心(图形外的固定的点，固定中心)逆旋转
            }

            TempTransform = TempTransform.PostConcat(SKMatrix.CreateScale((float)scaleX, (float)scaleY, (float)point.X, (float)point.Y)); //沿固定点缩放，相对图形变换中心进行缩放

            if (!Utils.IsEqual(rotationAngle, 0))
            {
                TempTransform = TempTransform.PostConcat(SKMatrix.CreateRotationDegrees((float)rotationAngle, (float)center.X, (float)center.Y)); //绕图形旋转中心正旋转
            }
        }

        public override void StretchByRate(double scaleX, double scaleY, bool isStretching, Figure.PointPosition pos, Structures.DoublePoint oldPoint)
        {
            if (isStretching)
            {
                // The field is set directly so no view update fires; scaling then goes into the
                // stored transform about oldPoint.
                tempTransform = SKMatrix.Empty;
            }
            // Scales the stored transform directly through SetTransform, so this overload does not
            // need an EndStretch to keep the result.
            StretchImage(scaleX, scaleY, oldPoint.X, oldPoint.Y);
        }

        public override void ChangeAngleAndFigures(double angle, IRestoreData restoreData)
        {
            // Only the saved matrix is restored, replacing the current stored transform.
            SetMatrixTransform(restoreData.Matrix);
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            var clone = (ImageElement)base.Clone(manager, addToCanvas);
            // Assigned to the field, not the property, so cloning does not trigger a view update.
            clone.transformGroupBeforeRotate = transformGroupBeforeRotate;
            return clone;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void UpdateFigureView()
        {
            // Rebuilds the shape's matrices and path from the current transform; an element with
            // no owner yet is rebuilt when its owner takes it.
            if (OwnerForm != null)
                UpdateToActualFigure();
        }

        public override void UpdateToActualFigure()
        {
            SKMatrix transform;
            // A stretch in progress takes priority over the stored transform.
            if (tempTransform != SKMatrix.Empty)
            {
                transform = tempTransform;
            }
            else
            {
                transform = GetActualTransform();
            }
            UpdateImage(transform);
        }

        public SKMatrix GetActualTransform()
        {
            // OwnerForm must be set; UpdateFigureView checks this before reaching here.
            return TransformGroupBeforeRotate.PostConcat(Util.ToSKMatrix(OwnerForm.GetRotationTransform().Value));
        }

        private void SetTransform(SKMatrix transform)
        {
            // Every incremental change goes through here, and the property setter refreshes the
            // view.
            TransformGroupBeforeRotate = TransformGroupBeforeRotate.PostConcat(transform);
        }

        private void StretchImage(double scaleX, double scaleY, double centerX, double centerY)
        {
            SetTransform(SKMatrix.CreateScale((float)scaleX, (float)scaleY, (float)centerX, (float)centerY));
        }
        protected override IFigure AddFigure(IManager manager)
        {
            // Rebuilt from the cached original base64, not from the modified image.
            return manager.FigureBuilder.Build(FigureType.Image, Base64Image);
        }

        private SKPath CreateImagePath(SKMatrix transform)
        {
            // The path covers the image rectangle in pixels mapped into canvas space, and
            // ImageShape uses it for Bounds and ContainsPoint.
            var size = mShape.ImageSize;
            var path = new SKPath();
            path.AddRect(new SKRect(0, 0, size.Width, size.Height));
            path.Transform(transform);
            return path;
        }

        private void UpdateImage(SKMatrix transform)
        {
            // Derives the modified-image matrix from the same transform, so the original and
            // modified images line up when drawn.
            mShape.UpdateOriginalSKMatrix(transform);
            mShape.AffineTransform = transform;
            mShape.Origin = Canvas.ViewSize.GetOrigin(Manager.CanvasManager);
            mShape.ImagePath = CreateImagePath(transform);
        }
        public override string ToSvg(Transform transform)
        {
            // Joins the stored matrix, the owner rotation and the caller's transform in that order
            // into one SVG matrix.
            var trans = new Matrix(new MatrixGroup(new MathNet.Numerics.LinearAlgebra.Matrix<double>[] { GetMatrixValue().Value, OwnerForm.GetRotationTransform().Value.Value, transform.Matrix }).Value);
            // A cached URI is used if there is one; otherwise the original image is embedded as a
            // PNG data URI.
            var url = ImageUri ?? "data:image/png;base64," + Base64Image;
            // Invariant culture keeps decimal points in the numbers, and hidden elements get
            // display="none".
            return string.Format(CultureInfo.InvariantCulture, "<image href=\"{0}\" width=\"{1}\" height=\"{2}\" transform=\"matrix({3})\" {4}/>", url, mShape.ImageOriginal.Width, mShape.ImageOriginal.Height, trans, Visible ? "" : " display=\"none\"");
        }
    }
}
