using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard.Wigwam
{
    /// <summary>
    /// The hall's seats and their billboards: each child is one seat, slot 0 the first, and the
    /// seat's own children are its billboard, the figure shown while nobody sits there. A seated
    /// avatar is moved onto its seat and hides the billboard; a slot outside the seats is ignored.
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
            if (users.Remove(index))
            {
                ShowBillboard(index, true);
            }
        }

        /// <summary>The own player takes its seat, given by its seat number (from 1).</summary>
        public void PlayerLogin(int seatNumber, GameObject player)
        {
            Seat(player, seatNumber - 1);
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
            ShowBillboard(index, false);
            return true;
        }

        private void ShowBillboard(int index, bool show)
        {
            foreach (Transform part in transform.GetChild(index))
            {
                part.gameObject.SetActive(show);
            }
        }
    }
}
