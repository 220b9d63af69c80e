/*
 * Lets the user position a photo with touch gestures before saving it through the opened tile. All
 * gestures edit one transform, PhotoTransform: dragging shifts it, pinching rotates and scales it
 * about the fingers' midpoint, and a double tap restores the neutral values. A pinch stores the
 * rotation and scale in effect when it starts, and each delta recomputes from that baseline rather
 * than adding up small steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using TilesLib.TileViewModels;

namespace TileMaster
{
    public partial class PicasaPage : PhoneApplicationPage
    {
        public PicasaPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }

        /// <summary>
        /// Rotation and scale captured at pinch start; OnPinchDelta applies the gesture's totals to
        /// these.
        /// </summary>
        double AngleVal = 0;
        double ScaleVal = 0;

        private void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            PhotoTransform.TranslateX = PhotoTransform.TranslateY = 0;
            PhotoTransform.ScaleX = PhotoTransform.ScaleY = 1;
            PhotoTransform.Rotation = 0;
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            PhotoTransform.TranslateX += e.HorizontalChange;
            PhotoTransform.TranslateY += e.VerticalChange;
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // The midpoint in the image's own coordinates becomes the transform center, so the
            // photo turns and grows around the spot between the fingers.
            Point p1 = e.GetPosition(PhotoImage, 0);
            Point p2 = e.GetPosition(PhotoImage, 1);
            Point p = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

            PhotoTransform.CenterX = p.X;
            PhotoTransform.CenterY = p.Y;

            AngleVal = PhotoTransform.Rotation;
            // ScaleX stands for both axes because every write here sets ScaleX and ScaleY
            // together.
            ScaleVal = PhotoTransform.ScaleX;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            PhotoTransform.Rotation = AngleVal + e.TotalAngleDelta;
            // Example: a starting scale of 1.5 with fingers twice as far apart as at the start
            // gives a ratio of 2, so the scale becomes 3.
            PhotoTransform.ScaleX = PhotoTransform.ScaleY = ScaleVal * e.DistanceRatio;
        }

        private void Save_Click(object sender, System.EventArgs e)
        {
            (App.ViewModel.OpenedTile as PicasaTile).SaveCommand.Execute(null);
        }
    }
}
