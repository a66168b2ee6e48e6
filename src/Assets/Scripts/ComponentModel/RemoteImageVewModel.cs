/*
 * Holds a remote image's name and image string for binding; both notify only on a real change.
 */
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public sealed class RemoteImageVewModel : ViewModel
    {
        private string _name;
        private string _image;

        public RemoteImageVewModel()
        {
        }

        /// <summary>
        /// Changing ID raises no property notification.
        /// </summary>
        public string ID { get;  set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public string Image
        {
            get { return _image; }
            set
            {
                if (_image == value) return;
                _image = value;
                OnPropertyChanged();
            }
        }
    }
}
