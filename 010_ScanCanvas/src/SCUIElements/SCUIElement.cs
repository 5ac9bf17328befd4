/*
 * An abstract canvas element that wraps an IShape and passes most drawing properties straight
 * through to it, while keeping its own width, height, angle, z-order and name. Width and height
 * changes go through SetProperty, which skips near-equal values and reports which property changed
 * through AddElement. Before each draw, the sew type and group angle are copied from OwnerForm
 * onto the shape, and drawing happens only when the element is visible and not transparent. Mouse
 * input enters through OnMouseEvent, which routes it to private handlers that check IgnoreEvent
 * and mFreeForm.Locked, send message-center notifications, raise the public events and return
 * args.Handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Misc;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using SkiaSharp;

namespace ScanCanvas.SCUIElements
{
    public abstract class SCUIElement : BaseFreeFormElement
    {
        /// <summary>
        /// Holds the wrapped shape that stores most drawing state; it is set in the constructor,
        /// and Content, shape, NativeShape and GetNativeShape all read it.
        /// </summary>
        protected IShape mShape;
        protected IShape Content => mShape;
        protected IShape shape => mShape;

        /// <summary>
        /// 绘图模板类型(1为路径类型,2为图片类型)
        /// </summary>
        public override int AsuraType
        {
            get
            {
                return mShape.AsuraType;
            }
            set
            {
                mShape.AsuraType = value;
            }
        }

        public override FigureType Type
        {
            get
            {
                // The kind is chosen from the runtime subclass, so any subclass other than
                // PathElement or ImageElement reports Invalid.
                if (this is PathElement)
                    return FigureType.Path;
                else if (this is ImageElement)
                    return FigureType.Image;
                else
                    return FigureType.Invalid;
            }
        }
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field that changes only through SetProperty in the Width setter.
        /// </summary>
        private double width;
        /// <summary>
        /// 宽度
        /// </summary>
        public override double Width
        {
            get
            {
                return width;
            }
            set
            {
                // Utils.IsEqual compares the old and new values with a 0.001 tolerance; when it
                // reports them equal, neither the field nor the change record is touched.
                SetProperty(ref width, value, UpdateElement.WIDTH);
            }
        }

        private double height;

        /// <summary>
        /// 高度
        /// </summary>
        public override double Height
        {
            get
            {
                return height;
            }
            set
            {
                SetProperty(ref height, value, UpdateElement.HEIGHT);
            }
        }

        /// <summary>
        /// 角度
        /// </summary>
        public override double Angle
        {
            // Stored only on this element; Draw sets mShape.Angle from OwnerForm.GetAngleWithGroup
            // rather than from this value.
            get;
            set;
        }

        /// <summary>
        /// 合集顺序
        /// </summary>
        public override int ZIndex
        {
            get;
            set;
        }

        public override double StrokeMiterLimit
        {
            get
            {
                // Passed straight to the shape without calling UpdateFigureView, unlike
                // StrokeColor, Visible and Fill.
                return mShape.StrokeMiterLimit;
            }
            set
            {
                mShape.StrokeMiterLimit = value;
            }
        }

        /// <summary>
        /// 描边颜色
        /// </summary>
        public override Int64 StrokeColor
        {
            get
            {
                return mShape.StrokeColor;
            }
            set
            {
                // The shape is updated before UpdateFigureView runs, so an override of that method
                // reads the new value.
                mShape.StrokeColor = value;
                UpdateFigureView();
            }
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        public override bool Visible
        {
            get
            {
                return mShape.Visible;
            }
            set
            {
                mShape.Visible = value;
                UpdateFigureView();
            }
        }

        /// <summary>
        /// 填充颜色
        /// </summary>
        public override IPaint Fill
        {
            get
            {
                return mShape.Fill;
            }
            set
            {
                mShape.Fill = value;
                UpdateFigureView();
            }
        }

        public override CursorTypes Cursor
        {
            get
            {
                // GetCursorType returns null for a locked element, and GetValueOrDefault turns
                // that null into the enum's zero value.
                return GetCursorType().GetValueOrDefault();
            }
        }

        /// <summary>
        /// These seven events are raised by the Shape* handlers below.
        /// </summary>
        public override event SCMouseEventHandler MouseLeftButtonDown;
        public override event SCMouseEventHandler MouseLeftButtonUp;
        public override event SCMouseEventHandler MouseRightButtonDown;
        public override event SCMouseEventHandler MouseRightButtonUp;
        public override event SCMouseEventHandler MouseMove;
        public override event SCMouseEventHandler MouseEnter;
        public override event SCMouseEventHandler MouseLeave;
        /// <summary>
        /// The accessors discard the handler, so subscribing to MouseDoubleClick, SCQueryCursor,
        /// KeyDown or KeyUp stores nothing and no handler is ever called.
        /// </summary>
        public override event SCMouseEventHandler MouseDoubleClick
        {
            add
            {

            }
            remove
            {

            }
        }

        public override event SCQueryCursorEventHandler SCQueryCursor
        {
            add
            {

            }
            remove
            {

            }
        }

        public override event SCKeyEventHandler KeyDown
        {
            add
            {

            }
            remove
            {

            }
        }

        public override event SCKeyEventHandler KeyUp
        {
            add
            {

            }
            remove
            {

            }
        }

        public IShape NativeShape
        {
            get { return mShape; }
        }

        /// <summary>
        /// This override does nothing; left-button-up input reaches MouseLeftButtonUp through
        /// OnMouseEvent instead.
        /// </summary>
        public override void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e)
        {
        }

        public override T GetNativeShape<T>() 
        {
            // The as-cast yields null instead of throwing when the wrapped shape is not a T.
            var shape = mShape as T;
            return shape;
        }

        /// <summary>
        /// Starts true; SetSelectable changes it, and ContainsPoint reads it to decide whether
        /// hit-testing reaches the shape.
        /// </summary>
        private bool CanSelectable { get; set; } = true;

        public SCUIElement(IManager manager, IShape shape) : base(manager)
        {
            // The shape must be assigned first, because the StrokeMiterLimit setter below writes
            // through to mShape.
            mShape = shape;
            Transparency = false;
            StrokeMiterLimit = 4.0;
            Locked = false;
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            // The copy is added to the canvas before its properties are set, so the canvas first
            // receives it with the defaults from AddFigure.
            var figure = AddFigure(manager);
            if (addToCanvas)
            {
                manager.CanvasManager.Add(figure);
            }

            figure.Angle = Angle;
            figure.ZIndex = ZIndex;
            figure.Visible = Visible;
            figure.StrokeThickness = StrokeThickness;
            figure.StrokeColor = StrokeColor;
            figure.FillColor = FillColor;
            figure.AiTransformParameter = AiTransformParameter;
            figure.Effect = Effect;
            return figure;
        }

        public override void Destroy()
        {
        }
        #region UI operations

        /// <summary>
        /// 绘制图像
        /// </summary>
        /// <param name="cr"></param>
        public virtual void Draw(SKCanvas canvas, Boolean isOriginalImage)
        {
            // These values are pushed on every draw, so the shape follows the current sew type and
            // group angle of OwnerForm.
            mShape.SewType = OwnerForm.LineProp.LineSewType;
            mShape.Angle = OwnerForm.GetAngleWithGroup();

            // Hidden or transparent elements still get the sew type and angle update but draw
            // nothing.
            if (this.Visible && !Transparency)
            {
                mShape.Draw(canvas, isOriginalImage, this.Fill);
            }
        }

        public IEnumerable<int> DrawFrame(SKCanvas canvas, int step, int offset)
        {
            mShape.SewType = OwnerForm.LineProp.LineSewType;
            mShape.Angle = OwnerForm.GetAngleWithGroup();
            
            if (this.Visible && !Transparency)
            {
                // offset % step brings the offset into the range below step; for example, step 5
                // with offset 12 passes 2. A step of zero throws DivideByZeroException on this
                // path.
                var result =  mShape.DrawFrame(canvas, step, offset % step, this.Fill);
                return result;
            }
            // When nothing is drawn, this returns a one-item sequence holding 0, while
            // GetFrameCount returns an empty sequence in the same case.
            return Enumerable.Repeat(0, 1);
        }


        public IEnumerable<int> GetFrameCount(int step, int offset)
        {
            if (this.Visible && !Transparency)
            {
                // Uses the same offset reduction as DrawFrame, so both ask the shape about the
                // same frame position.
                return mShape.GetFrameCount(step, offset % step);
            }
            return Enumerable.Empty<int>();
        }


        /// <summary>
        /// 更新Figure在矢量图中的表示形式
        /// </summary>
        public virtual void UpdateFigureView()
        {

        }

        #endregion

        #region Eveniment handler

        internal Boolean OnMouseEvent(SCMouseEventArgs args, MouseEventType eventType)
        {
            Boolean ret = false;

            // Button events go to a handler only when the pressed button matches the event kind;
            // for example, LeftButtonDown with the right button returns false. Moved is not
            // filtered, and any other event type returns false.
            switch (eventType)
            {
                case MouseEventType.LeftButtonDown:
                    if (args.Button == MouseButton.Left)
                    {
                        ret = ShapeMouseLeftButtonDown(args);
                    }
                    break;

                case MouseEventType.RightButtonDown:
                    if (args.Button == MouseButton.Right)
                    {
                        ret = ShapeMouseRightButtonDown(args);
                    }
                    break;

                case MouseEventType.LeftButtonUp:
                    if (args.Button == MouseButton.Left)
                    {
                        ret = ShapeMouseLeftButtonUp(args);
                    }
                    break;

                case MouseEventType.RightButtonUp:
                    if (args.Button == MouseButton.Right)
                    {
                        ret = ShapeMouseRightButtonUp(args);
                    }
                    break;

                case MouseEventType.Moved:
                    ret = ShapeMouseMove(args);
                    break;
            }

            return ret;
        }

        private Boolean ShapeMouseMove(SCMouseEventArgs args)
        {
            // Moves are not blocked by mFreeForm.Locked, so a locked element still raises
            // MouseMove.
            if (IgnoreEvent)
            {
                return false;
            }
            MouseMove?.Invoke(this, args);
            SetCursor();
            return args.Handled;
        }

        public void ShapeMouseLeave(SCMouseEventArgs args)
        {
            // The cursor is cleared before the IgnoreEvent check, so it is reset even when the
            // element ignores events.
            ClearCursor();
            if (IgnoreEvent)
            {
                return;
            }
            MouseLeave?.Invoke(this, args);
        }

        public void ShapeMouseEnter(SCMouseEventArgs args)
        {
            if (IgnoreEvent)
            {
                return;
            }
            SetCursor();
            MouseEnter?.Invoke(this, args);
        }

        private Boolean ShapeMouseLeftButtonDown(SCMouseEventArgs args)
        {
            if (IgnoreEvent)
            {
                return false;
            }
            
            // The message is sent before the lock check, so a locked element still notifies the
            // message center but raises no MouseLeftButtonDown.
            Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonDown());

            if (mFreeForm.Locked)
            {
                return false;
            }

            MouseLeftButtonDown?.Invoke(this, args);

            return args.Handled;
        }

        private Boolean ShapeMouseRightButtonDown(SCMouseEventArgs args)
        {
            if (IgnoreEvent)
            {
                return false;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonDown());

            if (mFreeForm.Locked)
            {
                return false;
            }

            MouseRightButtonDown?.Invoke(this, args);

            return args.Handled;
        }

        private Boolean ShapeMouseLeftButtonUp(SCMouseEventArgs args)
        {
            if (IgnoreEvent)
            {
                return false;
            }
            // Unlike the other button handlers, the lock check runs before the message is sent, so
            // a locked element sends no left-button-up message.
            if (mFreeForm.Locked)
            {
                return false;
            }

            Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonUp());
            MouseLeftButtonUp?.Invoke(this, args);

            return args.Handled;
        }

        private Boolean ShapeMouseRightButtonUp(SCMouseEventArgs args)
        {
            if (IgnoreEvent)
            {
                return false;
            }
            // As with the button-down handlers, the message goes out even when the element is
            // locked.
            Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonUp());
            if (mFreeForm.Locked)
            {
                return false;
            }
            MouseRightButtonUp?.Invoke(this, args);

            return args.Handled;
        }

        #endregion

        /// <summary>
        /// The checks run in order: ignored events or an active selection frame give Default,
        /// this.Locked gives null, and everything else gives MoveAll. This checks this.Locked,
        /// while the mouse handlers check mFreeForm.Locked.
        /// </summary>
        private CursorTypes? GetCursorType()
        {
            if (IgnoreEvent)
            {
                return CursorTypes.Default;
            }

            if (this.Manager.SelectionManager.FrameOn != SelectingFrameOn.SelectingNone)
            {
                return CursorTypes.Default;
            }

            if (this.Locked)
                return null;

            return CursorTypes.MoveAll;
        }

        /// <summary>
        /// Empty body, as is ClearCursor; the cursor shape is exposed only through the Cursor
        /// property.
        /// </summary>
        public void SetCursor()
        {
        }

        private void ClearCursor()
        {
        }

        /// <summary>
        /// 取消激活态时，是否还可选择
        /// </summary>
        /// <param name="canSelect"></param>
        public override void SetSelectable(Boolean canSelect)
        {
            CanSelectable = canSelect;
        }

        public override bool ContainsPoint(DoublePoint pos)
        {
            // A non-selectable element misses every point without asking the shape.
            if (!this.CanSelectable)
            {
                return false;
            }

            return mShape.ContainsPoint(pos);
        }

        /// <summary>
        /// Updates the field by reference and calls AddElement with the matching UpdateElement
        /// flag, but only when the value really changes.
        /// </summary>
        private void SetProperty(ref double value, double newValue, UpdateElement element)
        {
            if (Utils.IsEqual(value, newValue, 0.001))
                return;
            value = newValue;
            AddElement(element);
            return;
        }
    }
}
