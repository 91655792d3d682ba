// The phone stand-in (see Program.cs): its UI thread, the screen and the touches.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SudokuSolverMobile;
using TouchTracking;
using TouchTracking.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public class Phone
    {
        public const int ScreenWidth = 360;
        public const int ScreenHeight = 640;
        public const int PixelsPerUnit = 3;

        private readonly ConcurrentQueue<Action> _uiQueue = new ConcurrentQueue<Action>();
        private readonly string _screenPath;
        private Thread _uiThread;
        private readonly SynchronizationContext _uiContext;
        private Page _shownPage;

        public Phone(TextWriter output, string screenPath)
        {
            Output = output;
            _screenPath = screenPath;
            _uiContext = new UiThreadContext(this);
        }

        public static Phone Current { get; private set; }

        public TextWriter Output { get; }

        public Application App { get; private set; }

        public Page ShownPage => App.MainPage is NavigationPage navigation ? navigation.CurrentPage : App.MainPage;

        public bool IsUiThread => Thread.CurrentThread == _uiThread;

        /// <summary>Boots the platform, registers the app's services and shows the app.</summary>
        public void Start()
        {
            if (Current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, Page.AlertSignalName);
            }
            Current = this;
            _uiThread = Thread.CurrentThread;
            Xamarin.Forms.Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IWidgetService, Toasts>();
            DependencyService.Register<IDevicePathsService, DevicePaths>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, ShowAlert);

            RunOnUiThread(() => App = new App());
        }

        public void Execute(string command)
        {
            string[] words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "tap":
                    double[] point = words[1].Split(' ').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                    RunOnUiThread(() => Tap(point[0], point[1]));
                    break;
                case "press":
                    RunOnUiThread(() => Press(words[1]));
                    break;
                case "back":
                    RunOnUiThread(() => App.MainPage.SendBackButtonPressed());
                    break;
                default:
                    Output.WriteLine($"unknown command: {command}");
                    break;
            }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            _uiQueue.Enqueue(action);
        }


        /// <summary>Runs the action on the UI thread, then all it queued, then draws the screen.</summary>
        private void RunOnUiThread(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_uiContext);
            try
            {
                _uiQueue.Enqueue(action);
                // Only actions queued before the queue runs dry run now. Work that another thread
                // posts later waits for the next command, whereas on a device the UI thread would
                // run it as soon as it arrives.
                while (_uiQueue.TryDequeue(out Action next))
                {
                    next();
                    ShowPage();
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            WriteScreen();
        }

        private void ShowPage()
        {
            Page page = ShownPage;
            if (page != _shownPage)
            {
                _shownPage = page;
                Output.WriteLine($"PAGE {page.GetType().Name}");
            }
            EnablePlatform(page);
            // The page on top is laid out over the whole 360 by 640 unit screen with no navigation
            // bar above it. On Android, a NavigationPage shows a bar above its current page by
            // default.
            page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                EnablePlatform(child);
            }
        }

        private void ShowAlert(Page sender, AlertArguments alert)
        {
            Output.WriteLine($"ALERT {alert.Title}: {alert.Message}");
            // Every alert is answered at once with false, as if cancelled, whereas a device waits
            // for the user's choice.
            alert.SetResult(false);
        }

        private void Tap(double x, double y)
        {
            foreach ((VisualElement element, Rectangle bounds) in Visuals(ShownPage).Where(v => v.Bounds.Contains(x, y)))
            {
                var location = new TouchTrackingPoint((float)(x - bounds.X), (float)(y - bounds.Y));
                foreach (TouchEffect effect in element.Effects.OfType<TouchEffect>())
                {
                    effect.OnTouchAction(element, new TouchActionEventArgs(TouchActionType.Pressed, location));
                    effect.OnTouchAction(element, new TouchActionEventArgs(TouchActionType.Released, location));
                }
            }
        }

        private void Press(string text)
        {
            Button button = Visuals(ShownPage).Select(v => v.Element).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button == null)
            {
                Output.WriteLine($"no button '{text}' on the screen");
                return;
            }
            ((IButtonController)button).SendClicked();
        }

        /// <summary>The visible elements of a page, back to front, with their bounds on the screen.</summary>
        private static IEnumerable<(VisualElement Element, Rectangle Bounds)> Visuals(Element element, Point origin = default)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    yield break;
                }
                var bounds = new Rectangle(origin.X + visual.X, origin.Y + visual.Y, visual.Width, visual.Height);
                origin = bounds.Location;
                yield return (visual, bounds);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Visuals(child, origin))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>White, each button a grey box with its text, each label its text, each canvas what the app paints on it.</summary>
        private void WriteScreen()
        {
            var info = new SKImageInfo(ScreenWidth * PixelsPerUnit, ScreenHeight * PixelsPerUnit);
            using (SKSurface screen = SKSurface.Create(info))
            using (var buttonPaint = new SKPaint { Color = SKColors.LightGray })
            {
                screen.Canvas.Clear(SKColors.White);
                foreach ((VisualElement element, Rectangle bounds) in Visuals(ShownPage))
                {
                    SKRect area = SKRect.Create((float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
                    area = new SKRect(area.Left * PixelsPerUnit, area.Top * PixelsPerUnit, area.Right * PixelsPerUnit, area.Bottom * PixelsPerUnit);
                    // Only buttons, labels and canvas views are drawn. Background colours, text
                    // colours, images and every other kind of element are left out.
                    switch (element)
                    {
                        case Button button:
                            screen.Canvas.DrawRect(SKRect.Inflate(area, -PixelsPerUnit, -PixelsPerUnit), buttonPaint);
                            DrawText(screen.Canvas, button.Text, button.FontSize, area.MidX, area.MidY, SKTextAlign.Center);
                            break;
                        case Label label:
                            DrawText(screen.Canvas, label.Text, label.FontSize, area.Left, area.MidY, SKTextAlign.Left);
                            break;
                        case SKCanvasView canvasView when area.Width >= 1 && area.Height >= 1:
                            var canvasInfo = new SKImageInfo((int)area.Width, (int)area.Height);
                            using (SKSurface surface = SKSurface.Create(canvasInfo))
                            {
                                canvasView.OnPaintSurface(new SKPaintSurfaceEventArgs(surface, canvasInfo));
                                screen.Canvas.DrawSurface(surface, area.Left, area.Top);
                            }
                            break;
                    }
                }
                using (SKImage image = screen.Snapshot())
                using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
                using (FileStream file = File.Create(_screenPath))
                {
                    png.SaveTo(file);
                }
            }
        }

        private static void DrawText(SKCanvas canvas, string text, double fontSize, float x, float middleY, SKTextAlign align)
        {
            using (var paint = new SKPaint { TextSize = (float)fontSize * PixelsPerUnit, IsAntialias = true, Color = SKColors.Black, TextAlign = align })
            {
                canvas.DrawText(text ?? "", x, middleY + paint.TextSize / 3, paint);
            }
        }

        /// <summary>Size of a text in units, as the platform measures a label or button.</summary>
        public static Size MeasureText(string text, double fontSize)
        {
            using (var paint = new SKPaint { TextSize = (float)fontSize })
            {
                // The height is 1.2 times the font size for any text, as a single line with no
                // wrapping to the width offered, unlike Android, which wraps a label's text.
                return new Size(paint.MeasureText(text ?? ""), fontSize * 1.2);
            }
        }

        /// <summary>Await continuations come back to the UI thread through its queue.</summary>
        private class UiThreadContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public UiThreadContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                _phone.BeginInvokeOnMainThread(() => callback(state));
            }
        }
    }
}
