/*
 * Lets Avalonia find the view for each view model by naming convention: Match accepts any
 * ViewModelBase, and Build instantiates the matching view type or else shows a "Not Found" text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using CytaVo.ViewModels;

namespace CytaVo;

public class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        if (param is null)
            return null;

        // Cambiamos "ViewModel" por "View" para obtener el tipo de la vista
        var name = param.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        // Replace changes every occurrence of the word, so CytaVo.ViewModels.MainViewModel becomes
        // CytaVo.Views.MainView. Because the name has no assembly part, Type.GetType searches only
        // the calling assembly and the core library.
        var type = Type.GetType(name);

        if (type != null)
        {
            return (Control)Activator.CreateInstance(type)!;
        }
        
        return new TextBlock { Text = "Not Found: " + name };
    }

   
    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }
    
}
