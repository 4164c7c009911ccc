using Avalonia.Controls;

namespace CytaVo.Views;


public partial class MovimientoWindow : Window
{

    /// <summary>
    /// The view model is set elsewhere; this constructor only loads the XAML.
    /// </summary>
    public MovimientoWindow()
    {
        InitializeComponent();
    }

}
