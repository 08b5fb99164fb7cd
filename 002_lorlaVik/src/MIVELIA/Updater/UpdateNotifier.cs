using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Windows;

namespace MIVELIA.Updater
{
    /// <summary>
    /// "Co ban cap nhat" — HIEN NGAY tren AutoCAD da mo, KHONG cho user rinh
    /// den lan sau.
    /// TrayItemBubbleWindow qua Application.StatusBar.TrayItems.Add + ShowBubbleWindow.
    /// Tieu de bubble luon NOI ro nguon ("MIVELIA - ...") — de khong bi
    /// nham la thong bao cua AutoCAD.
    /// [MethodImpl(NoInlining)]: phan dung ZwSoft tach rieng khoi Show.
    /// </summary>
    internal sealed class UpdateNotifier
    {
        private TrayItem _tray;
        private List<AvailableUpdate> _updates = new List<AvailableUpdate>();

        /// <summary>
        /// updates must not be empty, because the first row builds the text and the link.
        /// </summary>
        public void Show(List<AvailableUpdate> updates)
        {
            _updates = updates;
            var first = updates[0].DisplayName + " " + updates[0].Latest.Version;
            // E.g. three updates: "<name> 1.2 và 2 plugin khác".
            var text = updates.Count == 1
                ? first
                : first + " và " + (updates.Count - 1) + " plugin khác";
            // The auto-install note is added only when every update is already queued.
            if (updates.All(MiveliaUpdater.IsQueued))
                text += ". Sẽ tự cài khi đóng AutoCAD.";

            // Trên VinaCAD dùng toast riêng thay cho bubble.
            if (MiveliaUpdater.IsVinaCAD) { MiveliaToast.ShowToast("MIVELIA - Có bản cập nhật mới", text, 15000); return; }
            ShowBubble(text, updates);
        }

        /// <summary>
        /// NoInlining keeps the ZwSoft bubble types inside this method, so they are resolved only
        /// when it is compiled, never on the toast path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowBubble(string text, List<AvailableUpdate> updates)
        {
            EnsureTray();
            var bubble = new TrayItemBubbleWindow
            {
                Title = "MIVELIA - Có bản cập nhật mới",
                Text = text,
                IconType = IconType.Information,
                HyperText = "Xem chi tiết",
                HyperLink = updates[0].OpenUrl ?? ""
            };
            bubble.Closed += (s, e) =>
            {
                // Only this close reason opens the window. Other ways of closing the bubble do
                // nothing.
                if (e.CloseReason == TrayItemBubbleWindowCloseReason.DocumentDeactivated) ShowWindow();
            };
            _tray.ShowBubbleWindow(bubble);
        }

        private void EnsureTray()
        {
            // One tray icon is created and reused for every later Show.
            if (_tray != null) return;
            _tray = new TrayItem
            {
                ToolTipText = "MIVELIA - Có bản cập nhật plugin (nhấn để xem)",
                Icon = System.Drawing.SystemIcons.Information,
                Visible = true
            };
            // Bấm vào biểu tượng khay để mở cửa sổ cập nhật bất cứ lúc nào —
            // phòng trường hợp user đóng nhầm hội thoại.
            _tray.MouseDown += (s, e) => ShowWindow();
            Application.StatusBar.TrayItems.Add(_tray);
            // Refreshes the status bar so the new icon appears.
            Application.StatusBar.Update();
        }

        private void ShowWindow()
        {
            if (_updates.Count == 0) return;
            UpdateWindow.ShowDialog(_updates);

            // Chỉ giữ lại dòng BẮT BUỘC.
            _updates = _updates.Where(u => u.Mandatory).ToList();
            if (_updates.Count == 0) RemoveTray();
        }

        private void RemoveTray()
        {
            if (_tray == null) return;
            try
            {
                Application.StatusBar.TrayItems.Remove(_tray);
                Application.StatusBar.Update();
            }
            catch { /* AutoCAD đang đóng → bỏ qua */ }
            // Cleared even if removal threw, so the next EnsureTray builds a fresh icon.
            _tray = null;
        }
    }
}
