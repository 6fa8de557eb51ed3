// Plain stand-in for Photon PUN 2, which no registry serves: the types and members that the scripts
// call, written from their calls. There is no server: this process is the only client. Not PUN's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon.Pun
{
    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public struct PhotonMessageInfo { }

    public enum RpcTarget { All }

    // Marks the methods that an RPC may call
    public class PunRPC : System.Attribute { }

    public class PhotonStream
    {
        readonly Queue<object> data;

        public PhotonStream(bool isWriting, Queue<object> data)
        {
            IsWriting = isWriting;
            this.data = data;
        }

        public bool IsWriting { get; }

        public void SendNext(object obj) => data.Enqueue(obj);

        public object ReceiveNext() => data.Dequeue();
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        /// <summary>
        /// This is set by the host here; in PUN, IsMine is read-only.
        /// </summary>
        public bool IsMine;
        public List<Component> ObservedComponents = new List<Component>();

        public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

        // The serialize pass: a view that is mine writes its observed components, and the
        // other clients' copies of it (same ViewID, not mine) read them
        internal override void Tick()
        {
            if (!IsMine)
            {
                return;
            }
            var data = new Queue<object>();
            Serialize(new PhotonStream(true, data));
            foreach (var copy in Copies.Where(v => !v.IsMine))
            {
                copy.Serialize(new PhotonStream(false, new Queue<object>(data)));
            }
        }

        // Every client's copy of this view, this one included
        PhotonView[] Copies => Engine.objects.Select(Get).Where(v => v != null && v.ViewID == ViewID).ToArray();

        // Runs a [PunRPC] method on every copy of this view, on each client
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // Remote copies run the call at once here, where PUN sends it to other clients over
            // the network.
            foreach (var copy in Copies)
            {
                foreach (var script in copy.gameObject.components.OfType<MonoBehaviour>()
                    .Where(s => s.GetType().GetMethod(methodName)?.IsDefined(typeof(PunRPC), false) == true).ToArray())
                {
                    Engine.Call(script, methodName, parameters);
                }
            }
        }

        void Serialize(PhotonStream stream)
        {
            foreach (IPunObservable observed in ObservedComponents)
            {
                observed.OnPhotonSerializeView(stream, new PhotonMessageInfo());
            }
        }
    }

    public static class PhotonNetwork
    {
        // The prefabs that PUN would load from Resources, by name
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // Set by the host: whether this client is the room's master client
        public static bool IsMasterClient;

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            var copy = prefabs[prefabName].Clone(position, rotation);
            copy.SetActive(true);
            return copy;
        }
    }
}

// The scripts import these namespaces but call nothing in them
namespace Photon.Realtime
{
    internal static class Imported { }
}

namespace ExitGames.Client.Photon
{
    internal static class Imported { }
}
