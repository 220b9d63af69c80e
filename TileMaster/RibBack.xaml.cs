/*
 * Fills the control with thin horizontal bands whose number follows its height, adjusting the set
 * whenever the size changes. On each resize it works out how many 5-unit-high rectangles cover the
 * height, removes extras from the end of LayoutRoot or appends new ones, then stretches
 * BackRectangle to the new size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Data;

namespace TileMaster
{
    public partial class RibBack : UserControl
    {
        public RibBack()
        {
            InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size NewSize = e.NewSize;

            // Rounds up so a partial band still gets a rectangle: a height of 23 gives 4.6, so 5.
            int Rectangles = (int)Math.Ceiling(NewSize.Height / 5);

            if (LayoutRoot.Children.Count >= Rectangles)
            {
                int Delete = LayoutRoot.Children.Count - Rectangles;

                for (int I = 0; I < Delete; I++)
                {
                    LayoutRoot.Children.RemoveAt(LayoutRoot.Children.Count - 1);
                }
            }
            else
            {
                int Add = Rectangles - LayoutRoot.Children.Count;

                for (int I = 0; I < Add; I++)
                {
                    Rectangle Rect = new Rectangle();
                    Rect.Height = 5;

                    // Binding to this control's Background makes each band follow later changes of
                    // Background without being rebuilt.
                    Binding Bind = new Binding("Background");
                    Bind.Source = this;

                    Rect.SetBinding(Rectangle.FillProperty, Bind);

                    LayoutRoot.Children.Add(Rect);
                }
            }

            BackRectangle.Width = e.NewSize.Width;
            BackRectangle.Height = e.NewSize.Height;
        }
    }
}
