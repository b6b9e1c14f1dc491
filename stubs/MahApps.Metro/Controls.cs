// MahApps.Metro stand-in: MetroWindow, ProgressRing and a plain HamburgerMenu, under MahApps' XAML namespace.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// This stub is an empty Window, unlike MahApps, whose MetroWindow draws its own title bar and
    /// chrome.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// A busy indicator: here an indeterminate progress bar.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        public ProgressRing()
        {
            IsIndeterminate = true;
        }
    }

    /// <summary>
    /// In this stub the item has only Tag; the MahApps item also has Glyph, Label and more.
    /// </summary>
    public class HamburgerMenuGlyphItem
    {
        public object Tag { get; set; }
    }

    public class HamburgerMenuItemCollection : ObservableCollection<HamburgerMenuGlyphItem>
    {
    }

    /// <summary>
    /// This stub lacks the IsItemOptions flag of MahApps, so a handler cannot tell which of the two
    /// lists the entry came from.
    /// </summary>
    public class HamburgerMenuItemInvokedEventArgs : EventArgs
    {
        public object InvokedItem { get; set; }
    }

    /// <summary>
    /// Two lists (items, options) beside the content; choosing an entry raises ItemInvoked.
    /// </summary>
    public class HamburgerMenu : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(HamburgerMenu));

        public static readonly DependencyProperty OptionsItemsSourceProperty =
            DependencyProperty.Register("OptionsItemsSource", typeof(IEnumerable), typeof(HamburgerMenu));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IEnumerable OptionsItemsSource
        {
            get { return (IEnumerable)GetValue(OptionsItemsSourceProperty); }
            set { SetValue(OptionsItemsSourceProperty, value); }
        }

        public event EventHandler<HamburgerMenuItemInvokedEventArgs> ItemInvoked;

        static HamburgerMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (string part in new[] { "PART_Items", "PART_Options" })
            {
                if (GetTemplateChild(part) is ListBox list)
                {
                    list.SelectionChanged += (sender, e) =>
                    {
                        if (list.SelectedItem != null)
                        {
                            ItemInvoked?.Invoke(this, new HamburgerMenuItemInvokedEventArgs { InvokedItem = list.SelectedItem });
                        }
                    };
                }
            }
        }
    }
}
