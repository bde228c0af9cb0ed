using System.Collections.Generic;
using UnityEngine;

// Gives ControllerStick the points its tube runs through
public interface IStickDrawer
{
    bool IsValid();
    List<Vector3> GetKeyPoints();
}
