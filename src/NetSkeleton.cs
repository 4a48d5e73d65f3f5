/*
 * Mirrors a humanoid skeleton's pose and a tint colour across a UNet session. Start caches the
 * Animator's humanoid bone transforms. Each FixedUpdate, the instance with authority packs every
 * bone's local Euler rotation, plus one position, into an array. It sends that array to the
 * server, which relays it to all clients into ROT. Update applies ROT on copies that are not the
 * local player, and eases the skin colour toward clr, which the C key changes and the serialized
 * state also carries.
 */
using UnityEngine;
using UnityEngine.Networking;
using Jalvorix;

public partial class NetSkeleton : NetworkBehaviour {
   private Transform[] Bones;
   public SkinnedMeshRenderer skin;

   // Use this for initialization
   void Start() {
      var animator = GetComponent<Animator>();
      
      // Bones is filled only when the Animator has a valid humanoid avatar.
      if (null != animator && null != animator.avatar && animator.isHuman && animator.avatar.isValid) {
         Bones = new Transform[55];
         for (int i = 0; i < 55; i++) {
            // The index is cast to HumanBodyBones; bones the avatar lacks come back null, which is
            // why later loops skip null entries.
            Bones[i] = animator.GetBoneTransform((HumanBodyBones)i);
         }
      } else {
         Debug.Log("bone collection failed.");
      }
   }

   void OnEnable() {
   }

   public void ToggleActor() {
   }

   public override int GetNetworkChannel() {
      return 1;
   }
   public Vector3[] getRotations() {
      // There is one slot per bone plus one extra: with 55 bones, slots 0–54 hold rotations and
      // slot 55 holds Bones[0]'s local position.
      Vector3[] b = new Vector3[Bones.Length + 1];
      for (int i=0; i<Bones.Length; i++) {
         if (Bones[i] != null) 
            b[i] = Bones[i].localRotation.eulerAngles;
      }
      b[Bones.Length] = Bones[0].localPosition;
      return b;

   }

   [Command(channel=2)]
   public void CmdUpdateRotations(Vector3[] rotations) {
      // The server relays the array to every client, the sender included.
      RpcUpdateRotations(rotations);
   }
   [ClientRpc(channel=2)]
   public void RpcUpdateRotations(Vector3[] rotations) {
      ROT = rotations;
   }

   public override float GetNetworkSendInterval() {
      return 0.01f;
   }

   [Command]
   public void CmdButton(Color color) {
      RpcUpdColor(color);
   }

   [ClientRpc]
   public void RpcUpdColor(Color color) {
      clr = color;
   }
   /// <summary>
   /// Only clr is written, and returning true marks the state as changed on every call.
   /// </summary>
   public override bool OnSerialize(NetworkWriter writer, bool initialState) {
      Debug.Log("OnSerialize");
      writer.Write(clr);
      return true;
   }

   public override void OnDeserialize(NetworkReader reader, bool initialState) {
      Debug.Log("OnDeserialize");
      clr = reader.ReadColor();
   }

   Vector3[] ROT;
   Color clr;

   void UpdateFromROT() {
      if (isLocalPlayer)
         return;
      if (ROT == null)
         return;
      // Arrays whose length does not match this skeleton's bone count plus one are ignored.
      if (ROT.Length != Bones.Length + 1)
         return;
      for (int i = 0; i < Bones.Length; i++) {
         if (Bones[i] != null)
            Bones[i].localRotation = Quaternion.Euler(ROT[i]);
      }
      Bones[0].localPosition = ROT[Bones.Length];
   }

   private void FixedUpdate() {
      if (hasAuthority) {
         CmdUpdateRotations(getRotations());
      }
   }

   void Update() {
      UpdateFromROT();
      if (!KeyState.KeyEdit && isLocalPlayer && Input.GetKeyDown(KeyCode.C)) {
         CmdButton(new Color(Random.value, Random.value, Random.value));
      }
      // Lerping by deltaTime moves the colour a fraction of the remaining gap each frame, so it
      // approaches clr gradually.
      skin.material.color = Color.Lerp(skin.material.color, clr, Time.deltaTime);
   }
}
