/*
 * A view model: kept in the application service's ViewModels under its Name; its Messenger carries
 * the requests the view answers (the view binds its InteractionMessageTrigger to it).
 */
using System.ComponentModel;
using WpfApplicationFramework.Messaging;

namespace WpfApplicationFramework.View
{
    public interface IViewModel : INotifyPropertyChanged
    {
        string Name { get; }

        InteractionMessenger Messenger { get; }
    }
}
