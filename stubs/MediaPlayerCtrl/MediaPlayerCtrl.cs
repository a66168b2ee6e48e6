// Stand-in for the MediaPlayerCtrl video player plug-in (not its code): nothing is decoded. Load takes a
// file path, file:// URL or http URL (a missing local file is ERROR); the clip then lasts Duration
// milliseconds, and its position moves with the frame loop while PLAYING. The video texture is blank.
using System;
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    // Stand-in only: the length every loaded clip has, in milliseconds.
    public static int Duration = 10000;

    public string m_strFileName;
    public bool m_bAutoPlay = true;
    public bool m_bLoop;
    public bool m_bFullScreen;
    public GameObject[] m_TargetMaterial;

    private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
    private float _position;
    private Texture2D _texture;

    // Stand-in only: the file or URL last loaded.
    public string LoadedFile { get; private set; }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return _state;
    }

    public Texture2D GetVideoTexture()
    {
        return _texture;
    }

    public int GetDuration()
    {
        return _state == MEDIAPLAYER_STATE.NOT_READY || _state == MEDIAPLAYER_STATE.ERROR ? 0 : Duration;
    }

    public int GetSeekPosition()
    {
        return (int)_position;
    }

    public void Load(string file)
    {
        UnLoad();
        LoadedFile = file;
        string path = file.StartsWith("file://", StringComparison.Ordinal) ? new Uri(file).LocalPath : file;
        if (!file.Contains("://") || file.StartsWith("file://", StringComparison.Ordinal))
        {
            if (!File.Exists(path))
            {
                _state = MEDIAPLAYER_STATE.ERROR;
                return;
            }
        }
        _texture = new Texture2D(16, 16);
        _state = MEDIAPLAYER_STATE.READY;
        if (m_bAutoPlay)
        {
            Play();
        }
    }

    public void UnLoad()
    {
        _state = MEDIAPLAYER_STATE.NOT_READY;
        _position = 0f;
        _texture = null;
        LoadedFile = null;
    }

    public void Play()
    {
        if (_state == MEDIAPLAYER_STATE.NOT_READY || _state == MEDIAPLAYER_STATE.ERROR)
        {
            return;
        }
        if (_state == MEDIAPLAYER_STATE.END)
        {
            _position = 0f;
        }
        _state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (_state == MEDIAPLAYER_STATE.PLAYING)
        {
            _state = MEDIAPLAYER_STATE.PAUSED;
        }
    }

    public void Stop()
    {
        if (_state == MEDIAPLAYER_STATE.PLAYING || _state == MEDIAPLAYER_STATE.PAUSED)
        {
            _state = MEDIAPLAYER_STATE.STOPPED;
            _position = 0f;
        }
    }

    public void SeekTo(int position)
    {
        _position = Mathf.Clamp(position, 0, GetDuration());
    }

    private void Update()
    {
        if (_state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        _position += Time.deltaTime * 1000f;
        if (_position >= Duration)
        {
            if (m_bLoop)
            {
                _position %= Duration;
            }
            else
            {
                _position = Duration;
                _state = MEDIAPLAYER_STATE.END;
            }
        }
    }
}
