/*
 * Draws an Android Frame with a custom stroked outline. OnElementChanged copies the Frame's
 * background and border colours into fields, and OnDraw strokes two rounded rectangles with them
 * before the base fast renderer draws. OnDraw uses whatever colours the last OnElementChanged
 * stored, so it depends on that call having run with a non-null element.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using XForms = Xamarin.Forms;

namespace SalesAnywhere.Droid.CustomFrameRenderer
{
    public class CustomFrameRenderer : Xamarin.Forms.Platform.Android.FastRenderers.FrameRenderer
    {
        /// <summary>
        /// Copied from the Frame in OnElementChanged and read only in OnDraw; both keep their
        /// default value until a non-null element arrives.
        /// </summary>
        XForms.Color _BackgroundColor;
        XForms.Color _BorderColor;

        public CustomFrameRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            var paint = new Paint
            {
                AntiAlias = true
            };

            paint.SetStyle(Paint.Style.Stroke);
            // The inner border line is 1 pixel wide with square corners, because imageRadius stays
            // 0.
            int borderThickness = 1;
            paint.StrokeWidth = borderThickness;
            paint.Color = _BorderColor.ToAndroid();
            int imageRadius = 0;

            // paint2's StrokeWidth sets how far the inner rectangle is inset from the clip bounds.
            var paint2 = new Paint
            {
                AntiAlias = true
            };

            paint2.SetStyle(Paint.Style.Stroke);
            paint2.StrokeWidth = 0.5f;
            paint2.Color = Android.Graphics.Color.DarkGray;
            var paintBackground = new Paint();
            paintBackground.SetStyle(Paint.Style.Stroke);
            // A 4-pixel stroke in the Frame's background colour traces the outer edge with corners
            // of radius 10.
            paintBackground.StrokeWidth = 4;
            paintBackground.Color = _BackgroundColor.ToAndroid();

            var rect = new Android.Graphics.Rect();
            // The clip bounds are the area the canvas may draw into, so both rectangles follow the
            // view's visible size.
            canvas.GetClipBounds(rect);
      

            var rectF = new RectF();
            rectF.Set(rect);

            var rectBackground = new RectF();
            rectBackground.Set(rect);
            // (int)0.5f truncates to 0, so each side moves in by 2: clip bounds 0,0,200,100 give
            // an inner rectangle of 2,2,198,98.
            rectBackground.Top += (int)paint2.StrokeWidth + 2;
            rectBackground.Bottom -= (int)paint2.StrokeWidth + 2;
            rectBackground.Left += (int)paint2.StrokeWidth + 2;
            rectBackground.Right -= ((int)paint2.StrokeWidth) + 2;
            // The background stroke is drawn first, so the border line lies on top where the two
            // strokes overlap.
            canvas.DrawRoundRect(rectF, 10, 10, paintBackground);
            canvas.DrawRoundRect(rectBackground, imageRadius, imageRadius, paint);

            // The base renderer draws last, so the Frame's own content is painted over both
            // strokes.
            base.OnDraw(canvas);
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<XForms.Frame> e)
        {
            base.OnElementChanged(e);
            // e.NewElement is null when the renderer is detached, so the colours are only read
            // when it is set.
            if (e.NewElement != null)
            {
                _BackgroundColor = e.NewElement.BackgroundColor;
                _BorderColor = e.NewElement.BorderColor;
            }



        }
    }
}
