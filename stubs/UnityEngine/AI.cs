// Stand-in for the Unity engine (UnityEngine.AI.NavMeshAgent): plain values, no navigation.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
    }
}
