/*
 * Shows background menu options. Once loaded, it gathers every MenuButtonBase in its visual
 * subtree into _buttons, and it clears mouse-over state after each touch-up. Private iterators
 * walk the visual tree lazily and depth-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// BackgroundMenuPanel用Panel
    /// </summary>
    partial class BackgroundMenuPanel : MenuPanelBase
    {
        #region Constructor

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public BackgroundMenuPanel()
        {
            this.InitializeComponent();

            this.MenuPosition = DrawingMenuPosition.None;
            // This waits for Loaded because the visual children do not exist yet at construction
            // time.
            this.Loaded += (_, __) => _buttons.AddRange(Descendants<MenuButtonBase>(this));
        }

        #endregion

        #region Methods

        protected override bool OnTouchUp(object sender, PenTouchEventArgs e)
        {
                // The base result is kept and returned after the mouse-over state is cleared.
                var result = base.OnTouchUp(sender, e);
                this.ClearMouseOver(null); // table:マウス消さないと右クリックで表示されてしまう。
                return result;
         
        }

        private static IEnumerable<DependencyObject> Children(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            // Children reported as null are skipped. A count of 0 ends the sequence at once.
            var count = VisualTreeHelper.GetChildrenCount(obj);
            if (count == 0) yield break;
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null) yield return child;
            }
        }

        /// <summary>
        /// Pre-order depth-first: each child is yielded, then its whole subtree, before the next
        /// sibling.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            foreach (var child in Children(obj))
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// Nested matches are included as well, not just direct children.
        /// </summary>
        private static IEnumerable<T> Descendants<T>(DependencyObject obj) where T : DependencyObject
        {
            return Descendants(obj).OfType<T>();
        }
        #endregion
    }
}
