using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace CytaVo.Views
{
    public partial class MovimientoWindow : Window
    {
        /// <summary>
        /// Caller must set a MovimientoWindowViewModel DataContext; compiled bindings expect that type.
        /// </summary>
        public MovimientoWindow()
        {
            InitializeComponent();
        }
    }
}
