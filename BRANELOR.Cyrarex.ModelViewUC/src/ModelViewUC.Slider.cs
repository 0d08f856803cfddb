namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;

    public partial class ModelViewUC
    {
        /// <summary>
        /// Keeps <see cref="SliderWidth"/> and <see cref="SliderContainerWidth"/>, from which the
        /// range markers are worked out, equal to the widths of the slider and of the marker grid.
        /// </summary>
        private void OnAnimationSliderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The container width first: a new slider width recomputes the markers from both.
            SliderContainerWidth = animationCanvas.ActualWidth;
            SliderWidth = animationProgress.ActualWidth;
        }
    }
}
