/*
 * Forwards each collision this object registers to another object's OnCollisionEnter through
 * SendMessage, logging first.
 */
using UnityEngine;

public class CollisionDispatcher : MonoBehaviour
{
    public GameObject myGameObjectToSendMsg;

    public void OnCollisionEnter(Collision collision)
    {
        Debug.Log("************* dispatcher! ON ENTER ***************");
        myGameObjectToSendMsg.SendMessage("OnCollisionEnter", collision);
    }
}
