using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard.Wigwam
{
    /// <summary>
    /// The hall's seats: each child is one seat, numbered from 0 in child order. A seated avatar is
    /// moved onto its seat; a number outside the seats is ignored.
    /// </summary>
    public class SeatsPool : MonoBehaviour
    {
        private readonly Dictionary<int, GameObject> users = new Dictionary<int, GameObject>();

        public void UserAdd(GameObject user, int index)
        {
            if (Seat(user, index))
            {
                users[index] = user;
            }
        }

        public void UserDelete(int index)
        {
            users.Remove(index);
        }

        public void PlayerLogin(int index, GameObject player)
        {
            Seat(player, index);
        }

        private bool Seat(GameObject user, int index)
        {
            if (user == null || index < 0 || index >= transform.childCount)
            {
                return false;
            }
            Transform seat = transform.GetChild(index);
            user.transform.position = seat.position;
            user.transform.rotation = seat.rotation;
            return true;
        }
    }
}
