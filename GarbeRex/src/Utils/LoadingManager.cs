/*
 * Shows and hides two kinds of busy indicators: a progress indicator in the system status bar, and
 * a dimmed overlay with a spinning ring and tip text laid over the current page's root grid. The
 * overlay methods run on the UI thread through WinrtDispatcherHelper. They hide the page's bottom
 * bar while the overlay is up, and they mark the overlay with LOADING_TAG so the hide call can
 * find and remove it later.
 */
using CylaLor;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using GarbeRex.View;

namespace GarbeRex.Utils
{
    class LoadingManager
    {
        public static void ShowTopLoading(string loadingTip = "正在加载...")
        {
            var statusBar = StatusBar.GetForCurrentView();
            statusBar.ProgressIndicator.Text = loadingTip;
            // The ShowAsync and HideAsync operations are not awaited, so these methods return
            // before the status bar has actually changed.
            statusBar.ProgressIndicator.ShowAsync();
            statusBar.ShowAsync();
        }

        public static void HideTopLoading()
        {
            var statusBar = StatusBar.GetForCurrentView();
            statusBar.ProgressIndicator.Text = "";
            statusBar.ProgressIndicator.HideAsync();
            statusBar.HideAsync();
        }

        /// <summary>
        /// Tag value that marks the overlay grid; HideFullScreenLoading searches the root grid's
        /// children for it.
        /// </summary>
        const string LOADING_TAG = "_loading_grid";
        /// <summary>
        /// The current frame's content must be a BranetorPageBase whose Content is a Grid; otherwise
        /// the cast yields null and the call throws inside the dispatcher callback.
        /// </summary>
        public static void ShowFullScreenLoading(string loadingTip = "正在加载...")
        {
            WinrtDispatcherHelper.RunInMainThread(() =>
            {
                var currentPage = ((Windows.UI.Xaml.Window.Current.Content as Frame).Content as BranetorPageBase);
                currentPage.HideBottomBar();

                var rootGrid = (currentPage.Content as Grid);

                // 背景遮罩
                var loadingGrid = new Grid
                {
                    Tag = LOADING_TAG,
                    Background = new SolidColorBrush(Windows.UI.Color.FromArgb(191, 0, 0, 0)), // #BF000000,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                };
                // A high ZIndex draws the overlay above sibling elements of the root grid that
                // have a lower ZIndex.
                Canvas.SetZIndex(loadingGrid, 9999);

                // Spanning every row and column makes the overlay cover the whole grid instead of
                // only cell (0,0); for a grid with 3 rows, RowSpan becomes 3. With no definitions
                // the grid has one implicit cell, so no span is set.
                if (rootGrid.RowDefinitions.Count > 0)
                    loadingGrid.SetValue(Grid.RowSpanProperty, rootGrid.RowDefinitions.Count);
                if (rootGrid.ColumnDefinitions.Count > 0)
                    loadingGrid.SetValue(Grid.ColumnSpanProperty, rootGrid.ColumnDefinitions.Count);

                // 简单的loading动画
                var progressRing = new ProgressRing
                {
                    Width = 100,
                    Height = 100,
                    IsActive = true,
                    Background = new SolidColorBrush(Colors.Transparent),
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 68, 166, 218)),   // 蓝色： #44A6DA
                };
                loadingGrid.Children.Add(progressRing);

                // 简单的loading文字加载
                var loadTipText = new TextBlock
                {
                    Text = loadingTip,
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 68, 166, 218)),
                    Margin = new Windows.UI.Xaml.Thickness(0, 120, 0, 0),
                    FontSize = 22,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                loadingGrid.Children.Add(loadTipText);

                // Each call adds a new overlay, so two calls without a hide in between stack two
                // overlays.
                rootGrid.Children.Add(loadingGrid);
            });
        }

        public static void HideFullScreenLoading()
        {
            WinrtDispatcherHelper.RunInMainThread(() =>
            {
                var currentPage = ((Windows.UI.Xaml.Window.Current.Content as Frame).Content as BranetorPageBase);
                currentPage.ShowBottomBar();

                var rootGrid = (currentPage.Content as Grid);
                // Only the first matching child is removed, so stacked overlays need one hide call
                // each; when none is found, the call still shows the bottom bar and does nothing
                // else.
                var loadingGrid = rootGrid.Children.FirstOrDefault(child => child is Grid && (child as Grid).Tag == LOADING_TAG);
                if (loadingGrid != null)
                    rootGrid.Children.Remove(loadingGrid);
            });
        }
    }
}
