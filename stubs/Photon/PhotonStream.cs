// Stand-in for Photon PUN classic 1.x (PhotonStream, IPunObservable): the values an owner sends to the remote copies of
// an object. Nothing here sends them (there is no other client); a test can hand a writing stream's values to a reading one.
using System.Collections.Generic;
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonStream
{
    readonly bool write;
    readonly List<object> data = new List<object>();
    int readPosition;

    /// <summary>A writing stream (write true), or a reading one over incomingData (for example another stream's ToArray()).</summary>
    public PhotonStream(bool write, object[] incomingData = null)
    {
        this.write = write;
        if (incomingData != null)
        {
            data.AddRange(incomingData);
        }
    }

    public bool isWriting
    {
        get { return write; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to a stream that is in \"reading\" mode");
            return;
        }
        data.Add(obj);
    }

    /// <summary>The next value, in the order they were sent; null past the end.</summary>
    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (readPosition >= data.Count)
        {
            Debug.LogError("Error: no more values to read from this stream.");
            return null;
        }
        return data[readPosition++];
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}
