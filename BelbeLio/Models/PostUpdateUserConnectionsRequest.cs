using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Links the signed-in user to pending officials registered under this email.
    /// </summary>
    public class PostUpdateUserConnectionsRequest : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Email { get; set; }
    }
}
