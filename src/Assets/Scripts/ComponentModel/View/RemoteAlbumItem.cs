/*
 * Lists the image targets of one album stored on disk. On each item change it clears the old
 * entries and reads config.info from a folder named after the item's file. For every ImageTarget
 * whose targetId is a key of the item's Collection, it creates a RemoteImage entry with that id,
 * the name from the collection, and a file URL to a scaled preview. The list hides while
 * previewing or tracking, and shows again when tracking returns to Idle during a preview.
 */
namespace Ixvalin.ComponentModel.View
{
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemoteAlbumItemViewModel))]
    public sealed class RemoteAlbumItem : UIView<RemoteAlbumItemViewModel>
    {
        [SerializeField]
        private Text _title;

        [SerializeField]
        private LayoutGroup _list;

        private GameObject _prefab;

        [PropertyChangedCallback("Item")]
        private void OnItemChanged()
        {
            // Unity defers Destroy to the end of the frame, so the old children are still present
            // during the rest of this call.
            foreach (Transform child in _list.transform)
                Destroy(child.gameObject);

            if (Context.Item == null || Context.Item.Collection == null)
                return;

            // Example: Path "/data/album.dat" gives child folder "/data/album" and config file
            // "/data/album/config.info".
            var fileInfo = new FileInfo(Context.Item.Path);
            var childFolder = Path.Combine(fileInfo.DirectoryName, Path.GetFileNameWithoutExtension(fileInfo.Name));
            var configInfo = new FileInfo(Path.Combine(childFolder, "config.info"));
            // Without a config file, the list stays empty, the title is not updated and the view
            // is not shown.
            if (!configInfo.Exists)
                return;

            var doc = new XmlDocument();
            doc.Load(configInfo.FullName);

            var nodeList = doc.SelectNodes("QCARInfo/TargetSet/ImageTarget");
            if (nodeList == null)
                return;

            _title.text = Context.Item.Title;

            if (!_prefab)
                _prefab = Resources.Load<GameObject>("Views/RemoteImage");

            // Only targets that are also keys of Collection are listed, in XML order; the XML name
            // picks the image file and the collection value supplies the display name.
            var items = from node in nodeList.OfType<XmlNode>()
                        select new { id = node.Attributes["targetId"].Value, name = node.Attributes["name"].Value } into item
                        where Context.Item.Collection.ContainsKey(item.id)
                        select item;

            foreach (var item in items)
            {
                var go = Instantiate(_prefab);
                go.transform.SetParent(_list.transform, false);
                var viewmodel = go.GetComponent<RemoteImageVewModel>();
                viewmodel.ID = item.id;
                viewmodel.Name = Context.Item.Collection[item.id];

                // "<name>_scaled.png" is preferred; if it is missing, the path falls back to the
                // same name with a .jpg extension, without checking that this file exists.
                var imageFilePath = Path.Combine(childFolder, item.name + "_scaled.png");
                if (!File.Exists(imageFilePath))
                    imageFilePath = Path.ChangeExtension(imageFilePath, "jpg");

                viewmodel.Image = "file://" + imageFilePath;
            }

            // Show is reached only after the config was parsed and the entries were built.
            Show();
        }

        [PropertyChangedCallback("IsPreview")]
        private void OnPreviewStateChanged()
        {
            if (Context.IsPreview)
                Hide();
        }

        [PropertyChangedCallback("VuforiaState")]
        private void OnVuforiaStateChanged()
        {
            // States other than the three handled leave the visibility unchanged.
            switch (Context.VuforiaState)
            {
                case VuforiaState.Idle:
                    if (Context.IsPreview)
                        Show();
                    break;
                case VuforiaState.Tracking:
                case VuforiaState.Tracked:
                    Hide();
                    break;
            }
        }
    }
}
