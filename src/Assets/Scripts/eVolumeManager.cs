/*
 * Mutes every AudioSource under this object when a recording completes and restores their earlier
 * volumes when a screenshot or recording is discarded. Awake and OnDestroy register and remove the
 * event callbacks, and Start caches the sources and volumes that both handlers use.
 */
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;

public class eVolumeManager : UnityEngine.MonoBehaviour
{
    private UnityEngine.AudioSource[] audios;
    private float[] volume;


    void Awake()
    {
        EventDispatcher.SubscribeListener(this, BindingLevel.DynamicInvoke | BindingLevel.Coroutine);
    }

    void OnDestroy()
    {
        EventDispatcher.UnsubscribeListener(this);
    }
    // Use this for initialization
    void Start()
    {
        audios= this.GetComponentsInChildren<UnityEngine.AudioSource>();
        volume = new float[audios.Length];
        for (int i=0; i< audios.Length; i++)
        {
            // The volumes saved here are what OnVolume restores, so any later volume changes are
            // overwritten.
            volume[i] = audios[i].volume;
        }
    }
  
    [EventCallback(ApplicationEvent.RecordingComplete)]
    void OffVolume()
    {
        for (int i=0;i< audios.Length; i++)
        {
            audios[i].volume=0;
        }
    }
    [EventCallback(ApplicationCommand.DiscardScreenshotOrRecording)]
    void OnVolume()
    {
        for (int i = 0; i < audios.Length; i++)
        {
            audios[i].volume = volume[i];
        }
    }

}
