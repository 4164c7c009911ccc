/*
 * Looks up application windows through the classic desktop lifetime. Each method returns null when
 * there is no current Application or when it runs under a different lifetime, such as a
 * single-view one.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System.Linq;

namespace CytaVo;

    public class WindowService : IWindowService
    {
        public Window? GetWindowForViewModel(object viewModel)
        {
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
                return null;
            
            // DataContext and viewModel are both typed as object, so == compares references, and
            // the first window bound to that instance wins.
            return lifetime.Windows.FirstOrDefault(window => window.DataContext == viewModel);
        }
        
        public Window? GetActiveWindow()
        {
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
                return null;
            
            // Returns null when no window currently has focus.
            return lifetime.Windows.FirstOrDefault(w => w.IsActive);
        }
        
        public Window? GetMainWindow()
        {
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
                return null;
            return lifetime.MainWindow;
        }
        
    }
