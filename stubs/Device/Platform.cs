// The phone stand-in's Xamarin.Forms platform services and the services it registers for the app.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SudokuSolverMobile;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    internal class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.Current.IsUiThread;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        /// <summary>
        /// The theme is always light, whereas Android follows the system setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Current.BeginInvokeOnMainThread(action);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Button button:
                    Size text = Phone.MeasureText(button.Text, button.FontSize);
                    // A button's size is its text plus fixed margins of 32 by 24 units, whatever
                    // its padding or border, instead of Android's native measurement.
                    return new SizeRequest(new Size(text.Width + 32, text.Height + 24));
                case Label label:
                    return new SizeRequest(Phone.MeasureText(label.Text, label.FontSize));
                default:
                    return new SizeRequest(new Size(0, 0));
            }
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Animations and timers throw here, so any code that animates or calls Device.StartTimer
        /// fails, where Android runs them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("the phone stand-in has no animations");

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }

    internal class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>A toast is printed as a line "TOAST text".</summary>
    internal class Toasts : IWidgetService
    {
        public void PrintShortToast(string message) => Phone.Current.Output.WriteLine($"TOAST {message}");

        public void PrintLongToast(string message) => Phone.Current.Output.WriteLine($"TOAST {message}");
    }

    /// <summary>External storage is $DEVICE_STORAGE (default device-storage in the working folder).</summary>
    internal class DevicePaths : IDevicePathsService
    {
        public string GetDownloadsPath() => "Download";

        public string GetExternalStorageDirectory() =>
            Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_STORAGE") ?? "device-storage");
    }
}
