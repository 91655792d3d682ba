using Emgu.CV;
using Emgu.CV.CvEnum;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using Xamarin.Forms;

namespace SudokuSolverMobile
{
    /// <summary>
    /// A page that shows a message and loads a photo from the camera; the photo comes back later
    /// through OnImageLoaded, as a colour image, or null when no photo was taken.
    /// </summary>
    public class ButtonTextImagePage : ContentPage
    {
        public event EventHandler<Mat> OnImageLoaded;

        private readonly Label _messageLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public ButtonTextImagePage()
        {
            Content = _messageLabel;
        }

        public void SetMessage(string message)
        {
            _messageLabel.Text = message;
        }

        public async void LoadImages()
        {
            MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());

            Mat image = (photo == null) ? null : CvInvoke.Imread(photo.Path, ImreadModes.Color);

            OnImageLoaded?.Invoke(this, image);
        }
    }
}
