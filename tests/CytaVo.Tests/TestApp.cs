using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using CytaVo;
using CytaVo.Views;
using Microsoft.Data.Sqlite;

[assembly: AvaloniaTestApplication(typeof(CytaVo.Tests.TestApp))]

namespace CytaVo.Tests;

/// <summary>
/// The real App under Avalonia.Headless, handed the desktop lifetime that WindowService looks
/// windows up through. Avalonia takes a lifetime only before the services are registered, and the
/// lifetime lists windows only once SetupWithClassicDesktopLifetime has subscribed it, which the
/// headless session does not call.
/// </summary>
public class TestApp : App
{
    public static AppBuilder BuildAvaloniaApp()
    {
        NuevaBase();
        return AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    public override void RegisterServices()
    {
        var lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("SubscribeGlobalEvents", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(lifetime, null);
        ApplicationLifetime = lifetime;
        base.RegisterServices();
    }

    public static ClassicDesktopStyleApplicationLifetime Lifetime =>
        (ClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!;

    /// <summary>
    /// Moves to a new empty folder, so DefaultConnection ("finanzas.db") names a new database.
    /// </summary>
    public static FinanzasRepository NuevaBase()
    {
        SqliteConnection.ClearAllPools();
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("cytavo").FullName);
        return new FinanzasRepository();
    }

    /// <summary>
    /// Shows the main window as App creates it at start.
    /// </summary>
    public static MainWindow AbrirVentanaPrincipal()
    {
        Application.Current!.OnFrameworkInitializationCompleted();
        var window = (MainWindow)Lifetime.MainWindow!;
        window.Show();
        return window;
    }
}
