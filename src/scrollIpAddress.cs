/*
 * Extends the network HUD with a label showing the manager's address, buttons that step the
 * address's last part, and start/stop toggles. Ip reads and writes manager.networkAddress
 * directly, so each change is followed by updateLabel.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class scrollIpAddress : NetworkManagerHUD {


   public Text text;
   public string defaultIp = "192.168.0.115";
   void Start() {
      updateLabel();
      Ip = defaultIp;
      updateLabel();
   }

   public string Ip {

      get {
         return manager.networkAddress;
      }
      set {
         manager.networkAddress = value;

      }
   }

   public string IpChange(int pos, int add) {
      string[] tmp = Ip.Split('.');
      // The position is clamped to the split parts; for a four-part address, pos 3 stays 3.
      pos = Mathf.Clamp(pos, 0, tmp.Length - 1);
      int num;
      if (int.TryParse(tmp[pos],out num)) {
         // The result is kept in 0–255: for example, 255 + 1 stays 255 and 0 − 1 stays 0.
         num = Mathf.Clamp(num + add, 0, 255);
         tmp[pos] = num.ToString();
         // The address is rebuilt from the first four parts only.
         return tmp[0] + "." + tmp[1] + "." + tmp[2] + "." + tmp[3];
      } else {
         // A non-numeric part makes the address fall back to defaultIp.
         Debug.Log("ip reset");
         return defaultIp;
      }
   }

   public void IpPlusOne() {
      Ip = IpChange(3, 1);
      updateLabel();
   }

   public void IpMinusOne() {
      Ip = IpChange(3, -1);
      updateLabel();
   }

   public void updateLabel() {
      text.text = Ip;
   }


   public void StartHost() {
      // One button both starts and stops, depending on whether networking is active.
      if (!manager.isNetworkActive) {
         manager.StartHost();

      } else {
         manager.StopHost();
      }
   }
   public void StartClient() {
      if (!manager.isNetworkActive) {
         manager.StartClient();
      } else {
         manager.StopClient();
      }
   }
}
