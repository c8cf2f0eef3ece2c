// Stand-in for Unity's 2D physics components: colliders and the rigidbody keep their settings. There is
// no physics step, so no collision or trigger messages are sent.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
    }

    public sealed class Rigidbody2D : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
    }
}
