/*
 * Holds a follower's attached hair and clothing objects together with their ids. Each setter
 * replaces the id and the object in one call, so the pair read back through the getters always
 * comes from the same call.
 */
using UnityEngine;

namespace Follower
{
    public class FollowerBodyParts : MonoBehaviour
    {
        private GameObject hairGameObject;
        private GameObject clotheGameObject;

        private string hairId;
        private string clotheId;

        public GameObject HairGameObject { get { return hairGameObject; } }
        public GameObject ClotheGameObject { get { return clotheGameObject; } }

        public string HairId { get { return hairId; } }
        public string ClotheId { get { return clotheId; } }

        public void SetHair(string id, GameObject hair)
        {
            hairId = id;
            hairGameObject = hair;
        }

        public void SetClothe(string id, GameObject clothe)
        {
            clotheId = id;
            clotheGameObject = clothe;
        }
    }
}
