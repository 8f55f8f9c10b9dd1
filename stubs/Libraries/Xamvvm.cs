// Stand-in for Xamvvm (Xamvvm.Core / Xamvvm.Forms): the page model base classes, the command and the
// page factory that keeps a page's page model as the page's BindingContext.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamvvm
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    public class BasePageModel : BaseModel
    {
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        protected T GetField<T>([CallerMemberName] string propertyName = null)
        {
            return fields.TryGetValue(propertyName, out var value) ? (T)value : default(T);
        }

        protected void SetField<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (fields.TryGetValue(propertyName, out var old) && EqualityComparer<T>.Default.Equals((T)old, value))
                return;
            fields[propertyName] = value;
            OnPropertyChanged(propertyName);
        }
    }

    public class BaseCommand : ICommand
    {
        readonly Action<object> execute;

        public BaseCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }

    public interface IBasePage<TPageModel> where TPageModel : class
    {
    }

    public interface IBaseFactory
    {
        TPageModel GetPageModel<TPageModel>(object page) where TPageModel : class;
        void SetPageModel<TPageModel>(object page, TPageModel pageModel) where TPageModel : class;
    }

    public static class XamvvmCore
    {
        public static IBaseFactory CurrentFactory { get; private set; }

        public static void SetCurrentFactory(IBaseFactory factory)
        {
            CurrentFactory = factory;
        }
    }

    public class XamvvmFormsFactory : IBaseFactory
    {
        /// <summary>
        /// All three arguments are ignored, so this stub has no page cache and no assembly scan;
        /// Xamvvm's own factory finds the page and page model types and caches pages.
        /// </summary>
        public XamvvmFormsFactory(Application app, int maxPageCacheItems = 6, bool automaticAssembliesDiscovery = true)
        {
        }

        public TPageModel GetPageModel<TPageModel>(object page) where TPageModel : class
        {
            return (page as BindableObject)?.BindingContext as TPageModel;
        }

        public void SetPageModel<TPageModel>(object page, TPageModel pageModel) where TPageModel : class
        {
            ((BindableObject)page).BindingContext = pageModel;
        }
    }
}
