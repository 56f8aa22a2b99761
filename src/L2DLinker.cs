/*
 * Holds inspector-assigned references to a Live2D model's animator, left and right hand drawables,
 * mouth controller and physics controller, exposing each through a read-only property so other
 * scripts can reach these parts from one component.
 */
using UnityEngine;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.MouthMovement;
using Live2D.Cubism.Framework.Physics;

public class L2DLinker : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private CubismDrawable handL;

    [SerializeField]
    private CubismDrawable handR;

    [SerializeField]
    private CubismMouthController mouth;

    [SerializeField]
    private CubismPhysicsController physics;

    public Animator Animator { get { return animator; } }
    public CubismDrawable HandL { get { return handL; } }
    public CubismDrawable HandR { get { return handR; } }

    public CubismMouthController Mouth { get { return mouth; } }

    public CubismPhysicsController Physics { get { return physics; } }
}
