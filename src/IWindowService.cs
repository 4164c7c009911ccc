/*
 * Window lookups by view model, active or main; each may answer null.
 */
using Avalonia.Controls;

namespace CytaVo;

public interface IWindowService
{
    Window? GetWindowForViewModel(object viewModel);
    Window? GetActiveWindow();
    Window? GetMainWindow();
}
