using System;
using System.Windows.Threading;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Windows;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Thông báo ngắn qua bong bóng khay của CAD (không dùng WPF): một biểu tượng khay riêng,
    /// gỡ đi sau duration mili giây.
    /// </summary>
    internal static class MiveliaToast
    {
        /// <summary>
        /// duration is in milliseconds, e.g. 15000 keeps the tray icon for 15 s. The timer runs on
        /// the calling thread's dispatcher.
        /// </summary>
        public static void ShowToast(string title, string body, int duration)
        {
            var tray = new TrayItem
            {
                ToolTipText = title,
                Icon = System.Drawing.SystemIcons.Information,
                Visible = true
            };
            Application.StatusBar.TrayItems.Add(tray);
            Application.StatusBar.Update();
            tray.ShowBubbleWindow(new TrayItemBubbleWindow
            {
                Title = title,
                Text = body,
                IconType = IconType.Information
            });

            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(duration) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                try
                {
                    Application.StatusBar.TrayItems.Remove(tray);
                    Application.StatusBar.Update();
                }
                catch { /* CAD đang đóng → bỏ qua */ }
            };
            timer.Start();
        }
    }
}
