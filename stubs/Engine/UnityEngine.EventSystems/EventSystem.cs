// Stand-in for UnityEngine.EventSystems.EventSystem: there is no input to route, so it holds
// nothing; pointer event data is made with it.
namespace UnityEngine.EventSystems {
    public class EventSystem : UIBehaviour { }
}
