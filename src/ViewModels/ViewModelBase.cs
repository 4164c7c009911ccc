using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CytaVo.ViewModels;

public class ViewModelBase : ObservableObject
{
    private static readonly IWindowService _windowService = new WindowService();

    private bool _isWorking;

    /// <summary>
    /// True while a screen loads or saves; the commands it guards are disabled meanwhile.
    /// </summary>
    public bool IsWorking
    {
        get => _isWorking;
        set => SetProperty(ref _isWorking, value);
    }

    public bool PuedeEditar => !IsWorking;

    /// <summary>
    /// True once a listed row is loaded into the form, so that Guardar updates that row.
    /// </summary>
    public bool EstaEditando { get; set; }

    /// <summary>
    /// The window whose DataContext is this view model, or null when none shows it.
    /// </summary>
    protected T? GetCurrentWindow<T>() where T : Window
    {
        return _windowService.GetWindowForViewModel(this) as T;
    }
}
