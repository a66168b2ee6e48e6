namespace Ixvalin.ComponentModel.View
{
    using System.Collections;
    using EventSystem;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemoteImageVewModel))]
    public sealed class RemoteImage : View<RemoteImageVewModel>
    {
        [SerializeField]
        private Text _title;

        [SerializeField]
        private RawImage _image;

        [PropertyChangedCallback("Name")]
        private void OnNameChanged()
        {
            _title.text = Context.Name;
        }

        [PropertyChangedCallback("Image")]
        private IEnumerator OnImageChanged()
        {
            using (var www = new WWW(Context.Image))
            {
                yield return www;
                // On error, only the message is logged and the previous texture stays.
                if (!string.IsNullOrEmpty(www.error))
                    Debug.LogError(www.error);
                else
                    _image.texture = www.texture;
            }
        }

        public void OnClick()
        {
            EventDispatcher.SendCommand(this, ApplicationCommand.PreviewCollectionImage, Context.ID);
        }
    }
}
