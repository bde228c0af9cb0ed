// Stands in for the Joystick Pack plug-in's on-screen joysticks: the stick's axes, set by whoever plays the touch input.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
    public Vector2 Direction => new Vector2(Horizontal, Vertical);
}

public class FixedJoystick : Joystick { }
