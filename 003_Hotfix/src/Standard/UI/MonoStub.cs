/*
 * Declares an empty MonoBehaviour that has no members of its own.
 */
using UnityEngine;

namespace Hotfix.Standard.UI
{
    public class MonoStub : MonoBehaviour
    {
    }
}
