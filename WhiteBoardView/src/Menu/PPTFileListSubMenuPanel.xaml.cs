/*
 * Sub-menu panel that lists file entries from its Files collection in _listBox and reports each
 * item button as it loads. Every MenuButtonBase item raises the direct routed MenuButtonLoaded
 * event carrying that button, so a listener on the panel learns of buttons created from the item
 * template. GetHitButton maps a pen location in screen coordinates to the item button underneath
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PPTFileListSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class PPTFileListSubMenuPanel : UserControl
    {
        /// <summary>
        /// The default metadata is null; each instance gets its own ObservableCollection in the
        /// constructor, and the private setter means outside code fills the collection in place
        /// rather than replacing it.
        /// </summary>
        public static readonly DependencyProperty FilesProperty =
            DependencyProperty.Register("Files", typeof(IList<String>), typeof(PPTFileListSubMenuPanel), new UIPropertyMetadata(null));
        /// <summary>
        /// Direct routing raises the event only on this panel, with no bubbling or tunnelling.
        /// </summary>
        public static readonly RoutedEvent MenuButtonLoadedEvent =
            EventManager.RegisterRoutedEvent("MenuButtonLoaded", RoutingStrategy.Direct, typeof(MenuButtonLoadedEventHandler), typeof(PPTFileListSubMenuPanel));

        public PPTFileListSubMenuPanel()
        {
            // Created before InitializeComponent so that bindings to Files find a collection.
            this.Files = new ObservableCollection<string>();

            InitializeComponent();
        }

        private void TextMenuButton_Loaded(object sender, RoutedEventArgs e)
        {
            var button = sender as MenuButtonBase;
            if(button != null)
            {
                // Senders that are not MenuButtonBase are ignored, so the event always carries a
                // button.
                this.RaiseEvent(new MenuButtonLoadedEventArgs(button,MenuButtonLoadedEvent));
            }
        }

        public IList<String> Files
        {
            get { return (ObservableCollection<String>)GetValue(FilesProperty); }
            private set { SetValue(FilesProperty, value); }
        }

        public event MenuButtonLoadedEventHandler MenuButtonLoaded
        {
            add{this.AddHandler(MenuButtonLoadedEvent,value);}
            remove{this.RemoveHandler(MenuButtonLoadedEvent,value);}
        }


        /// <summary>
        /// Carries the loaded button; the constructor ties the arguments to the given routed event.
        /// </summary>
        public class MenuButtonLoadedEventArgs : RoutedEventArgs
        {
            public MenuButtonLoadedEventArgs(MenuButtonBase button, RoutedEvent routedEvent) : base(routedEvent)
            {
                this.MenuButton = button;
            }
        
            public MenuButtonBase MenuButton {get;private set;}
        }

        public delegate void MenuButtonLoadedEventHandler(object sender, MenuButtonLoadedEventArgs e);
    
        /// <summary>
        /// ペンタッチの位置からボタンへのヒットテスト
        /// </summary>
        public MenuButtonBase GetHitButton(PenTouchEventArgs e)
        {
            MenuButtonBase hitButton = null;

            try
            {
                // The screen location becomes panel coordinates, and each button's top-left corner
                // is translated into the same space; a button at (0, 40) sized 200 by 36 is hit by
                // a touch at (50, 60).
                Point pos = this.PointFromScreen(new Point(e.Location.X,e.Location.Y));
                var itemsHostPanel = this._listBox.GetItemsHostPanel();

                foreach (UIElement child in itemsHostPanel.Children)
                {
                    // each item's button sits in the ContentPresenter the ItemsControl made for it
                    var item = (VisualTreeHelper.GetChildrenCount(child) > 0) ? VisualTreeHelper.GetChild(child, 0) : null;
                    if (item is MenuButtonBase)
                    {
                        var button = item as MenuButtonBase;
                        var buttonPos = button.TranslatePoint(new Point(0, 0), this);
                        var rect = new Rect(buttonPos.X,buttonPos.Y,button.ActualWidth,button.ActualHeight);

                        if (rect.Contains(pos))
                        {
                            hitButton = button;
                            // The first containing button wins; later items are not checked.
                            break;
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
        
            // Null when nothing is hit or when any step throws, for example PointFromScreen on a
            // panel with no presentation source.
            return hitButton;
        }
    }
}
