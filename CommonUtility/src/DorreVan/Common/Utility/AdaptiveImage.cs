/*
 * Shows an image whose bitmap is decoded from SourceUri at the pixel size it will occupy on
 * screen, which is its layout size scaled by the transform to the main window. During measure, the
 * size is fitted to the stored aspect ratio and compared with the decoded bitmap. If the two
 * differ by more than UpdateThreshold, a reload is queued at idle priority. A counter makes only
 * the most recent queued reload decode. An empty stored size makes measure reload at once instead
 * of deferring.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls;

namespace DorreVan.Common.Utility
{
    public class AdaptiveImage : Image
    {
        public static readonly DependencyProperty SourceUriProperty =
           DependencyProperty.Register("SourceUri", typeof(Uri), typeof(AdaptiveImage),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(AdaptiveImage.OnMyChanged)));

        /// <summary>
        /// Layout size of the last decoded bitmap; Size.Empty means no usable bitmap yet.
        /// </summary>
        Size old;
        Matrix mat;
        double ratio, thresh;
        int nRenders;

        public AdaptiveImage()
        {
            this.old = Size.Empty;
            this.thresh = 0.2;
            this.nRenders = 0;
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.LowQuality);
        }

        public double UpdateThreshold
        {
            get { return thresh; }
            set { this.thresh = value; }
        }

        public Uri SourceUri
        {
            get { return (Uri)GetValue(SourceUriProperty); }
            set { SetValue(SourceUriProperty, value); old = Size.Empty; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Matrix m = Matrix.Identity;
            // Only the scale factors M11 and M22 are used to turn layout units into screen pixels;
            // identity applies outside the main window or for non-matrix transforms.
            if (IsDescendantOf(Application.Current.MainWindow))
            {
                GeneralTransform t = TransformToVisual(Application.Current.MainWindow);
                if (t is MatrixTransform)
                {
                    m = ((MatrixTransform)t).Matrix;
                }
            }
            if (old == Size.Empty)
            {
                return ReloadImage(constraint, m, nRenders);
            }
            Size computed = Size.Empty;
            // ratio is width over height, so a constraint of 200x300 with ratio 1.5 gives 450 >
            // 200 and is width-limited to 200x133.3.
            if (constraint.Height * this.ratio > constraint.Width)
                computed = new Size(constraint.Width, constraint.Width / ratio);
            else
                computed = new Size(constraint.Height * ratio, constraint.Height);
            lock (this)
            {
                // Relative error per axis, e.g. height 100 at scale 1.5 against 120 decoded pixels
                // gives |1 - 150/120| = 0.25, which exceeds 0.2 and triggers a reload.
                if (Math.Max(Math.Abs(1 - computed.Height * m.M22 / ((BitmapImage)Source).PixelHeight),
                             Math.Abs(1 - computed.Width * m.M11 / ((BitmapImage)Source).PixelWidth)) > thresh)
                {
                    nRenders++;
                    // The counter value at scheduling time is passed as the argument, so a later
                    // measure's request supersedes this one.
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new DispatcherOperationCallback(delegate(object arg)
                        {
                            ReloadImage(constraint, m, (int)arg);
                            return null;
                        }), nRenders);
                }
            }
            // The current bitmap stays shown at the computed size until the idle reload replaces
            // it.
            return computed;    // ... wait for image reload
        }

        struct ReloadArgs
        {
            public int renders;
            public Size size;
            public Matrix m;
        }

        void OnTickImageReload(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= OnTickImageReload;
            ReloadArgs p = (ReloadArgs)timer.Tag;
            ReloadImage(p.size, p.m, p.renders);
        }

        protected static void OnMyChanged(DependencyObject objDObj, DependencyPropertyChangedEventArgs e)
        {
            // Resetting the stored size also covers changes made without the CLR setter, such as
            // bindings, so the next measure reloads.
            if (e.Property == SourceUriProperty)
            {
                objDObj.SetValue(e.Property, e.NewValue);
                ((AdaptiveImage)objDObj).old = Size.Empty;
            }
        }



        public Size ReloadImage(Size s, Matrix t, int renderReq)
        {
            lock (this)
            {
                // A superseded request leaves the bitmap unchanged and echoes the size back.
                if (nRenders != renderReq)
                    return s;
                if (SourceUri == null)
                {
                    Source = null;
                    return Size.Empty;
                }
                mat = t;
                // An infinite dimension becomes -1 so no decode size is set for it, letting the
                // decoder keep the source aspect ratio.
                int w = double.IsInfinity(s.Width) ? -1 : (int)s.Width;
                int h = double.IsInfinity(s.Height) ? -1 : (int)s.Height;

                BitmapImage bitmap = new BitmapImage();
                try
                {
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.None;
                    bitmap.UriSource = SourceUri;
                    if (h > 0) bitmap.DecodePixelHeight = (int)(h * t.M22);
                    if (w > 0) bitmap.DecodePixelWidth = (int)(w * t.M11);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    // Pixels are divided back by the scale; an unconstrained axis borrows the
                    // other axis's scale factor.
                    old = new Size(bitmap.PixelWidth / (w > 0 ? t.M11 : t.M22),
                                         bitmap.PixelHeight / (h > 0 ? t.M22 : t.M11));
                    // A zero scale factor makes the division infinite, so the integer constraint
                    // is used instead.
                    if (double.IsInfinity(old.Width) || double.IsInfinity(old.Height))
                    {
                        old.Height = h; old.Width = w;
                    }
                    ratio = old.Width / old.Height;
                }
                catch (System.IO.IOException)
                {
                    // A missing or unreadable file clears the URI and shows no image.
                    old = Size.Empty;
                    SetValue(SourceUriProperty, null);
                    bitmap = null;
                }
                Source=bitmap;
                return old;
            }
        }
    }
}
