/*
 * Adds overridable no-op appearing and disappearing hooks to ObservableObject for view models to
 * extend.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace dormelia.Domain.Models
{
    public class BaseViewModel:ObservableObject
    {
        public virtual void OnAppearing() { }
        public virtual void OnDisappearing() { }
    }
}
