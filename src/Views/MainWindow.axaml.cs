/*
 * Avalonia window whose only logic is loading its markup.
 */
using Avalonia.Controls;

namespace CytaVo.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Builds the controls declared in the paired .axaml file.
        InitializeComponent();
    }
}
