/*
 * Places children evenly around a circle. Radius is a dependency property whose change handler
 * copies the value into _radius and requests a new arrange. Measure sizes the panel from the
 * radius plus the widest child. Arrange puts each child's top-left corner on the circle around the
 * centre of DesiredSize, stepping the angle evenly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls
{
    public class CirclePanel : Panel
    {
        /// <summary>
        /// Holds a copy of Radius that is updated only by the change callback; ArrangeOverride
        /// reads this copy while MeasureOverride reads Radius.
        /// </summary>
        private double _radius;

        public CirclePanel()
        {
        }

        public double Radius
        {
            get { return (double) GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }


        /// <summary>
        /// The change callback casts its target to CirclePanel, so setting this property on any
        /// other element type throws an InvalidCastException.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.RegisterAttached
                (
                    "Radius",
                    typeof (double),
                    typeof (CirclePanel),
                    new PropertyMetadata(default(double), OnRadiusPropertyChanged));

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnRadiusPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CirclePanel panel = (CirclePanel) obj;
            panel._radius = (double) e.NewValue;

            //使记前面的测量数据无效，并根据需要重新安排对象在面板中的布局
            panel.InvalidateArrange();
        }

        /// <summary>
        /// 设置控件的大小（类似画布的测量大小）
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double dMaxWidth = 0;
            foreach (UIElement childElement in Children)
            {
                childElement.Measure(availableSize);
                dMaxWidth = Math.Max(childElement.DesiredSize.Width, dMaxWidth);
            }


            //分别取得控件的宽和高
            double dWidth = 2*Radius + 2*dMaxWidth;
            //获取availableSize.Width 与 dWidth 的最小值
            double arWidth = Math.Min(dWidth, availableSize.Width);
            double arHight = Math.Min(dWidth, availableSize.Height);

            //返回控件显示的大小
            return new System.Windows.Size(arWidth, arHight);
        }

        /// <summary>
        /// 排列子对象执行布局（类似重绘大小）
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            //赋值childAngle
            double childAngle = 0;
            // With 4 children the step is 90 degrees, giving angles 0, 90, 180 and 270. With no
            // children this is infinity, but the loop below does not run.
            double step = 360d/this.Children.Count;
            //画布的宽/2
            double halfWidth = this.DesiredSize.Width/2;
            //画布的高/2
            double halfHeight = this.DesiredSize.Height/2;


            //循环画布对象
            foreach (UIElement chird in this.Children)
            {
                //角度转换为弧度
                double rad = Math.PI*childAngle/180;
                //根据三角函数获取控件的x坐标
                double x = Math.Cos(rad)*_radius;
                //根据三角函数获取控件的y坐标
                double y = Math.Sin(rad)*_radius;

                //设置x, y, width, height的大小
                chird.Arrange(new Rect(x + halfWidth, y + halfHeight, chird.DesiredSize.Width, chird.DesiredSize.Height));
                //重新赋值childAngle
                childAngle += step;
            }

            //输出 finalSize的值
            return base.ArrangeOverride(finalSize);
        }
    }
}
