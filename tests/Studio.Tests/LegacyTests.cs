/*
 * Exercises the older studio components one at a time. Each fact builds bare GameObjects, wires
 * the component under test through its public fields, lets Scene.Frames or Scene.Until drive the
 * engine, then asserts on transforms, textures or fields and destroys what it made. Shared helpers
 * build a puppet with one bone renamed away, a hand with a pose manager and one finger, and
 * one-bone finger poses. Network facts bind loopback sockets on ports picked by FreePort. The
 * Aruco write fact changes the current culture and restores it in a finally block.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvorix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    public class LegacyTests
    {
        /// <summary>
        /// Binding a UdpClient to port 0 lets the OS pick an unused port. The probe is disposed
        /// before returning, so only the number is kept and the component under test can bind that
        /// port itself.
        /// </summary>
        static int FreePort()
        {
            using (var probe = new UdpClient(0)) return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        [Fact]
        public void SuitSensorTurnsTheActorsBone()
        {
            var actor = new GameObject("Actor");
            Mocap_ActorSticks.CreatePuppet(actor.transform, 1.8f);
            var rig = actor.AddComponent<PhysActorPuppet>();
            rig.Setsensormap(); // the salto map: sensor "21" drives the left upper arm
            var suit = new JalvorixSuit();
            rig.Suit = suit;
            void Sensor(Quaternion q) { suit.setRotation("21", q); suit.setRotation("21", q); }
            // The identity reading comes first and is read back as the baseline, so the 60 degree
            // reading below is measured against it and not against the rig's bind pose.
            Sensor(Quaternion.identity);
            Scene.Frames(2);
            var arm = rig.getLimp(Puppet.Limp.LeftUpperArm);
            var before = arm.rotation;
            Sensor(Quaternion.AngleAxis(60, Vector3.forward));
            Scene.Frames(2);
            // turn is the world-space rotation applied between the two readings, since
            // arm.rotation = turn * before. Its angle should be the 60 degrees fed to the sensor,
            // to one decimal place.
            var turn = arm.rotation * Quaternion.Inverse(before);
            Assert.Equal(60f, Quaternion.Angle(turn, Quaternion.identity), 1);
            Assert.True(Vector3.Angle(turn * Vector3.up, Vector3.up) < 0.5f); // the sensor's z is the actor's up
            UnityEngine.Object.Destroy(actor);
        }

        [Fact]
        public void MasterPuppetsPoseIsCopiedToTheTarget()
        {
            MonoPuppet Rig(string name)
            {
                var go = new GameObject(name);
                Mocap_ActorSticks.CreatePuppet(go.transform, 1.8f);
                return go.AddComponent<MonoPuppet>();
            }
            var master = Rig("Master");
            var slave = Rig("Slave");
            // The slave gets only a TargetPuppet that points at the master; no pose is set on the
            // slave directly.
            slave.gameObject.AddComponent<TargetPuppet>().Master = master;
            master.getLimp(Puppet.Limp.RightUpperArm).localRotation = Quaternion.Euler(0, 0, 70);
            Scene.Frames(2);
            Assert.Equal(0f, Quaternion.Angle(master.getLimp(Puppet.Limp.RightUpperArm).localRotation,
                slave.getLimp(Puppet.Limp.RightUpperArm).localRotation), 1);
            UnityEngine.Object.Destroy(master.gameObject);
            UnityEngine.Object.Destroy(slave.gameObject);
        }

        static Puppet RigWithout(string bone)
        {
            var go = new GameObject("Rig");
            Mocap_ActorSticks.CreatePuppet(go.transform, 1.8f);
            // First throws if the generated puppet has no bone of that name. Renaming the bone to
            // "Missing" lets Puppet find the rest of the hierarchy but not this bone.
            go.GetComponentsInChildren<Transform>().First(t => t.name == bone).name = "Missing";
            return new Puppet(go.transform);
        }

        [Fact]
        public void PuppetWithoutToesSwapsItsAxes()
        {
            var rig = RigWithout("LeftToe");
            var hand = rig.Bone(Puppet.Limp.RightHand).localPosition;
            // With LeftToe gone, swapXY(false) should map a local position (x, y, z) to (-x, z,
            // y). For example, a hand at (0.2, 1.4, 0.1) should end at (-0.2, 0.1, 1.4).
            rig.swapXY(false);
            Assert.Equal(new Vector3(-hand.x, hand.z, hand.y), rig.Bone(Puppet.Limp.RightHand).localPosition);
            UnityEngine.Object.Destroy(rig.Bone(Puppet.Limp.Hip).root.gameObject);
        }

        [Fact]
        public void PuppetWithoutANeckTakesTheRetargetedHead()
        {
            var orig = Mocap_ActorSticks.CreatePuppet(new GameObject("Orig").transform, 1.8f);
            var dest = RigWithout("Neck");
            orig.Controllers[(int)Puppet.Handle.Head].localRotation = Quaternion.Euler(0, 40, 0);
            // dest has no Neck, so this checks that the head still takes the 40 degree yaw from
            // orig's head controller, compared in world space.
            Puppet.Retarget(ref dest, ref orig, true);
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 40, 0), dest.Bone(Puppet.Limp.Head).rotation), 1);
            UnityEngine.Object.Destroy(orig.Bone(Puppet.Limp.Hip).root.gameObject);
            UnityEngine.Object.Destroy(dest.Bone(Puppet.Limp.Hip).root.gameObject);
        }

        [Fact]
        public void PoseReceivedOverUdpMovesTheCamera()
        {
            var tracker = new GameObject("Tracker");
            var udp = tracker.AddComponent<UDPreceiverST2>();
            udp.port = FreePort();
            udp.enableUDP = true;
            udp.fpsTxt = new GameObject("Fps").AddComponent<Text>();
            var cam = new GameObject("Camera").AddComponent<cameraTransformUDP2>();
            cam.UDP = udp;
            cam.copyPoseToCam = true;
            // Packet layout: byte 0 is the 'p' tag, bytes 1 to 24 hold six 4-byte integers written
            // by BitConverter in machine byte order, and bytes 25 to 39 are filler.
            var packet = new byte[40];
            packet[0] = (byte)'p';
            int[] fields = { 150000, -50000, 200000, 250000, 0, 0 }; // x, z, y in 1e-5 m; yaw 90 degrees
            for (int i = 0; i < 6; i++) BitConverter.GetBytes(fields[i]).CopyTo(packet, 1 + 4 * i);
            for (int i = 25; i < packet.Length; i++) packet[i] = (byte)'x';
            // The packet is sent again on each poll until the camera arrives, so the fact does not
            // depend on the receiver already listening when the first packet goes out.
            using (var sender = new UdpClient())
                Scene.Until(() =>
                {
                    sender.Send(packet, packet.Length, "127.0.0.1", udp.port);
                    // The target follows from the fields at 1e-5 m per unit: x 150000 gives 1.5,
                    // the second field -50000 gives z -0.5, and the third 200000 gives y 2.
                    return Vector3.Distance(cam.transform.position, new Vector3(1.5f, 2f, -0.5f)) < 1e-4f;
                });
            Assert.Equal(0f, Quaternion.Angle(cam.transform.rotation, Quaternion.Euler(0, 90, 0)), 1);
            // The receiver's own transform is expected to carry the same pose as the camera.
            Assert.Equal(cam.transform.position, tracker.transform.position);
            UnityEngine.Object.Destroy(tracker);
            UnityEngine.Object.Destroy(cam.gameObject);
        }

        [Fact]
        public void HandInAColourZonePicksUpTheBallOfThatColour()
        {
            ColorRigid Ball(string name, Color color, float x)
            {
                var go = new GameObject(name);
                go.transform.position = new Vector3(x, 0, 0);
                var ball = go.AddComponent<ColorRigid>();
                ball.color = color;
                ball.snapTime = 0;
                return ball;
            }
            // The green ball sits at x 1 and the red at x 3, so the pick cannot depend on which
            // ball is nearer the hand.
            var green = Ball("Green", Color.green, 1);
            var red = Ball("Red", new Color(0.95f, 0, 0.1f), 3); // a red whose hue wraps past 1
            var handGo = new GameObject("Hand");
            handGo.transform.position = new Vector3(0, 1, 0);
            handGo.AddComponent<PoseManager>();
            handGo.AddComponent<PoseBase>();
            var hand = handGo.AddComponent<ColorHand>();
            var zone = new GameObject("Zone").AddComponent<ColorZone>();
            // In HSV the zone hue is about 0.05 / 6 ≈ 0.008, and the red ball's hue is about 1 -
            // 0.1 / 0.95 / 6 ≈ 0.982. Only with wrap-around do the two sit about 0.026 apart;
            // green is near 0.333.
            zone.zoneColor = new Color(1, 0.05f, 0);
            zone.attachDistance = 1;
            zone.dettachDistance = 2;
            // The zone is 0.5 from the hand, inside attachDistance 1.
            zone.transform.position = new Vector3(0, 1, 0.5f);
            Scene.Frames(4);
            Assert.Same(red, hand.pallete);
            // The picked ball is moved exactly onto the hand and made kinematic.
            Assert.Equal(handGo.transform.position, red.transform.position);
            Assert.True(red.GetComponent<Rigidbody>().isKinematic);
            // Moved to (10, 0, 0), the zone is about 10.05 from the hand, beyond dettachDistance
            // 2, so the hand should let the ball go and its Rigidbody turns non-kinematic again.
            zone.transform.position = new Vector3(10, 0, 0);
            Scene.Frames(3);
            Assert.Null(hand.pallete);
            Assert.False(red.GetComponent<Rigidbody>().isKinematic);
            foreach (var go in new[] { green.gameObject, red.gameObject, handGo, zone.gameObject }) UnityEngine.Object.Destroy(go);
        }

        // A hand with a pose manager and one finger, and a pose that turns that finger.
        static GameObject Hand(out Transform finger)
        {
            // The finger is named "Index" so that the bone name in FingerPose matches it.
            var hand = new GameObject("Hand");
            finger = new GameObject("Index").transform;
            finger.parent = hand.transform;
            hand.AddComponent<PoseManager>();
            return hand;
        }

        static PoseAsset FingerPose(float angle)
        {
            var pose = ScriptableObject.CreateInstance<PoseAsset>();
            // The single bone rotates only about z, so the facts can read the blend off
            // localEulerAngles.z.
            pose.Bones = new[] { new PoseAsset.rotatable { name = "Index", rotation = Quaternion.Euler(0, 0, angle) } };
            return pose;
        }

        [Fact]
        public void HandPosesBlendAndTheLastInOrderWins()
        {
            var hand = Hand(out var finger);
            PoseAnimate Poser(float angle, float weight)
            {
                var poser = hand.AddComponent<PoseAnimate>();
                poser.pose = FingerPose(angle);
                poser.Weight = weight;
                return poser;
            }
            // Half weight on a 90 degree pose from the rest rotation should leave the finger at
            // 45.
            var fist = Poser(90, 0.5f);
            Scene.Frames(1);
            Assert.Equal(45f, finger.localEulerAngles.z, 1);
            fist.Weight = 1;
            var open = Poser(0, 1);
            // Both posers now have full weight. With fist at order 10 the finger shows 90, so fist
            // is applied after open.
            fist.setOrder(10);
            Scene.Frames(1);
            Assert.Equal(90f, finger.localEulerAngles.z, 1);
            open.setOrder(20); // a new order re-sorts a listed poser
            Scene.Frames(1);
            Assert.Equal(0f, finger.localRotation.eulerAngles.z, 1);
            UnityEngine.Object.Destroy(hand);
        }

        [Fact]
        public void HandCloseToItsTargetTakesTheProximityPose()
        {
            var hand = Hand(out var finger);
            var poser = hand.AddComponent<PoseByProximity>();
            poser.pose = FingerPose(90);
            poser.target = new GameObject("Cup").transform; // at the hand: within min, full blend
            Scene.Frames(2);
            Assert.Equal(90f, finger.localEulerAngles.z, 1);
            UnityEngine.Object.Destroy(hand);
            UnityEngine.Object.Destroy(poser.target.gameObject);
        }

        [Fact]
        public void NetworkStatesAreInterpolatedAtTheRenderTime()
        {
            var buffer = new StateBuffer();
            // States are timestamped 1.0 and 2.0. Between them, position and rotation are blended
            // by how far the render time falls between the stamps.
            buffer.addState(1.0, Vector3.zero, Quaternion.identity);
            buffer.addState(2.0, new Vector3(2, 0, 0), Quaternion.Euler(0, 90, 0));
            var t = new GameObject("Handle").transform;
            // 1.5 is halfway, so the position is (1, 0, 0), half of (2, 0, 0), and the yaw is 45,
            // half of 90.
            buffer.setBufferedState(1.5, t);
            Assert.Equal(new Vector3(1, 0, 0), t.position);
            Assert.Equal(45f, t.eulerAngles.y, 1);
            // A time after the last state holds that state rather than extrapolating, which would
            // have given (4, 0, 0).
            buffer.setBufferedState(3.0, t);
            Assert.Equal(new Vector3(2, 0, 0), t.position);
            UnityEngine.Object.Destroy(t.gameObject);
        }

        [Fact]
        public void RecordedCsvFramesPoseTheHumanoid()
        {
            var body = new GameObject("Body");
            // The body is kept inactive while components are added, so Unity delays Awake and
            // OnEnable until SetActive(true). By then vis.data is already assigned.
            body.SetActive(false);
            // Children are named after the first 19 HumanBodyBones values.
            for (int i = 0; i < 19; i++) new GameObject(((HumanBodyBones)i).ToString()).transform.parent = body.transform;
            body.AddComponent<Animator>();
            var vis = body.AddComponent<visData>();
            string Frame(int index, float yaw)
            {
                var q = Quaternion.Euler(0, yaw, 0);
                // Each row is index, bone count 19, 19 quaternions of four floats (76 values), a
                // root position (0.1 × index, 1, 0), then 111 zeros, 192 values in all.
                var v = new[] { (float)index, 19f }.Concat(Enumerable.Repeat(new[] { q.x, q.y, q.z, q.w }, 19).SelectMany(a => a))
                    .Concat(new[] { 0.1f * index, 1f, 0f }).Concat(Enumerable.Repeat(0f, 18 * 3 + 19 * 3));
                // The invariant culture keeps '.' as the decimal mark, so no number can contain
                // the ',' that separates fields.
                return string.Join(",", v.Select(f => f.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
            // The first line is a header row; the frames follow it.
            vis.data = new TextAsset("index,count,...\n" + Frame(1, 30) + "\n" + Frame(2, 60) + "\n");
            body.SetActive(true);
            Scene.Frames(1);
            // After one frame the humanoid shows the first row: a 30 degree yaw and root position
            // (0.1, 1, 0).
            Assert.Equal(30f, vis.Bones[4].rotation.eulerAngles.y, 1);
            Assert.Equal(new Vector3(0.1f, 1, 0), vis.Bones[0].position);
            UnityEngine.Object.Destroy(body);
        }

        [Fact]
        public void ArucoBoardFileBuildsOneMarkerPerEntry()
        {
            var board = new GameObject("Board");
            // Inactive during setup so the reader's startup code runs only once the image and YAML
            // are in place.
            board.SetActive(false);
            board.AddComponent<MeshRenderer>();
            var reader = board.AddComponent<read_Arucoboard>();
            reader.Board_img = new Texture2D(4, 4);
            // Each marker's corner list breaks across a line inside the brackets, so the reader
            // has to join the lines of one entry.
            reader.Board_yml = new TextAsset("%YAML:1.0\naruco_bc_nmarkers: 2\naruco_bc_mInfoType: 0\naruco_bc_markers:\n" +
                "   - { id:7, corners:[ [ 0, 0, 0 ], [ 10, 0, 0 ], [\n       10, 10, 0 ], [ 0, 10, 0 ] ] }\n" +
                "   - { id:9, corners:[ [ 20, 0, 0 ], [ 30, 0, 0 ], [\n       30, 10, 0 ], [ 20, 10, 0 ] ] }\n");
            board.SetActive(true);
            Scene.Frames(1);
            Assert.Equal(new[] { 7, 9 }, reader.Markers.Select(m => m.id));
            var marker = board.transform.Find("Marker:9");
            // The board is at the origin, so the marker sits at its first corner: (20, 0, 0).
            Assert.Equal(new Vector3(20, 0, 0), marker.position);
            // The mesh vertices are relative to the first corner: the third corner (30, 10, 0)
            // minus (20, 0, 0) gives (10, 10, 0).
            Assert.Equal(new Vector3(10, 10, 0), marker.GetComponent<MeshFilter>().sharedMesh.vertices[2]);
            UnityEngine.Object.Destroy(board);
        }

        [Fact]
        public void ArucoBoardWrittenAndAppliedKeepsItsMarkersWhereTheyWere()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting uses ',' as the decimal mark, so writing and reading back the 20.5
            // corner checks that the board file does not depend on the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var board = new GameObject("Board");
            try
            {
                board.SetActive(false);
                // A moved and turned board means the marker check must go through TransformPoint,
                // not raw corner values.
                board.transform.position = new Vector3(5, 3, 0);
                board.transform.rotation = Quaternion.Euler(0, 0, 30);
                board.AddComponent<MeshRenderer>();
                new GameObject("Camera").AddComponent<Camera>().transform.SetParent(board.transform, false);
                var reader = board.AddComponent<read_Arucoboard>();
                var image = reader.Board_img = new Texture2D(4, 4);
                reader.Board_yml = new TextAsset("%YAML:1.0\naruco_bc_nmarkers: 1\naruco_bc_mInfoType: 0\naruco_bc_markers:\n" +
                    "   - { id:9, corners:[ [ 20.5, 0, 0 ], [ 30, 0, 0 ], [\n       30, 10, 0 ], [ 20.5, 10, 0 ] ] }\n");
                board.SetActive(true);
                Scene.Frames(1);
                // Unity's Vector3 == compares within a small tolerance, which Assert.Equal on the
                // exact values would not allow.
                Assert.True(board.transform.TransformPoint(new Vector3(20.5f, 0, 0)) == board.transform.Find("Marker:9").position);

                PanelJobsTests.Console("press Board \"Apply board\""); // no Write board yet: nothing to apply
                // Applying before any write must leave the same Texture2D instance in place.
                Assert.Same(image, reader.Board_img);
                PanelJobsTests.Console("press Board \"Write board\"");
                Scene.Frames(2);
                PanelJobsTests.Console("press Board \"Apply board\"");
                Assert.Equal(9, Assert.Single(reader.Markers).id);
                // After the write and apply round trip, the single marker must come back at the
                // same world point.
                Assert.True(board.transform.TransformPoint(new Vector3(20.5f, 0, 0)) == board.transform.Find("Marker:9").position);
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assert from leaving de-DE set
                // for later tests.
                System.Globalization.CultureInfo.CurrentCulture = culture;
                UnityEngine.Object.Destroy(board);
            }
        }

        [Fact]
        public void SaltoSensorHeadingFollowsItsMagnetometer()
        {
            var down = new Vector3(0, 0, -1); // the accelerometer of a level sensor
            // Level sensor with the magnetometer's horizontal part along x; the 0.5 z part stays
            // the same in both readings.
            var north = saltocode.calculatePose(down, new Vector3(1, 0, 0.5f));
            // Only the horizontal part of the field is turned, by 50 degrees in the sensor's x-y
            // plane, so the heading should change by 50 degrees and nothing else.
            var turned = saltocode.calculatePose(down, new Vector3(Mathf.Cos(50 * Mathf.Deg2Rad), Mathf.Sin(50 * Mathf.Deg2Rad), 0.5f));
            Assert.Equal(50f, Quaternion.Angle(north, turned), 1);
            Assert.True(Vector3.Angle(north * Vector3.forward, turned * Vector3.forward) < 0.5f); // level: the turn is about the sensor's z
        }

        [Fact]
        public void SaltoPanelsTalkToTheSuitsWebServer()
        {
            int port = FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            string seen = null;
            // Handles the first request: it records method and path, answers with the suit name,
            // and only then waits for a second request, whose body it records. The two calls below
            // must therefore come in this order.
            server.BeginGetContext(ar =>
            {
                var ctx = server.EndGetContext(ar);
                seen = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath;
                var reply = Encoding.UTF8.GetBytes("salto-suit-1");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
                server.BeginGetContext(ar2 =>
                {
                    var c2 = server.EndGetContext(ar2);
                    seen = new System.IO.StreamReader(c2.Request.InputStream).ReadToEnd();
                    c2.Response.Close();
                }, null);
            }, null);
            var go = new GameObject("Salto");
            var suit = go.AddComponent<SaltoAlphaMyIpConnect>();
            suit.suitURL = "http://127.0.0.1:" + port;
            suit.tryCall(SaltoAlphaMyIpConnect.command.get_suitname);
            // The status text starts with "Suit:" once the reply has been read.
            Scene.Until(() => suit.status.StartsWith("Suit:"));
            // The suit panel is expected to send a GET to /get_suitname and show the reply after
            // "Suit: ".
            Assert.Equal(("GET /get_suitname", "Suit: salto-suit-1"), (seen, suit.status));
            var config = go.AddComponent<SaltoConfigIP>();
            config.config_url = "http://127.0.0.1:" + port + "/";
            config.osc_recipient = "127.0.0.1";
            config.StartCoroutine(config.talktosalto());
            // seen is already set by the first request here, so this waits for the second handler
            // to replace it with the posted body.
            Scene.Until(() => seen.Contains("osc_recipient"));
            Assert.Equal("osc_name=salto2&osc_recipient=127.0.0.1", seen);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void IpScrollerStepsTheAddressTheHostStartsOn()
        {
            var go = new GameObject("Net");
            // Inactive so defaultIp and the label are assigned before the scroller's Awake and
            // OnEnable run.
            go.SetActive(false);
            var manager = go.AddComponent<UnityEngine.Networking.NetworkManager>();
            var scroll = go.AddComponent<scrollIpAddress>();
            scroll.text = new GameObject("Label").AddComponent<Text>();
            scroll.defaultIp = "127.0.0.1";
            go.SetActive(true);
            Scene.Frames(1);
            scroll.IpPlusOne();
            // One step raises the last octet from 1 to 2. The result goes both to the label and to
            // NetworkManager.networkAddress.
            Assert.Equal(("127.0.0.2", "127.0.0.2"), (scroll.text.text, manager.networkAddress));
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void LimpComponentReachesItsTarget()
        {
            var root = new GameObject("Root").transform;
            Transform Bone(string name, Transform parent, Vector3 local)
            {
                var t = new GameObject(name).transform;
                t.parent = parent;
                t.localPosition = local;
                return t;
            }
            // World positions: shoulder (0, 1.5, 0), elbow (0.3, 1.5, 0), hand (0.55, 1.5, 0.15).
            // The upper arm is 0.3 long and the forearm √0.085 ≈ 0.29.
            var hand = Bone("Hand", Bone("Elbow", Bone("Shoulder", root, new Vector3(0, 1.5f, 0)), new Vector3(0.3f, 0, 0)), new Vector3(0.25f, 0, 0.15f)); // a bent elbow
            // The target is √0.22 ≈ 0.47 from the shoulder, between 0.01 and 0.59, the nearest and
            // farthest the two segments can reach, so the hand can land on it.
            var target = Bone("Target", null, new Vector3(0.2f, 1.2f, 0.3f));
            var limp = new IKLimp(hand) { Target = target };
            root.gameObject.AddComponent<MonoBehaviourLimp>().InverseKinematicLimps = new[] { limp };
            Scene.Frames(2);
            Assert.True(Vector3.Distance(hand.position, target.position) < 1e-3f);
            UnityEngine.Object.Destroy(root.gameObject);
            UnityEngine.Object.Destroy(target.gameObject);
        }

        [Fact]
        public void EmotionDialSetsTheFacesBlendShapes()
        {
            var face = new GameObject("Face");
            var shaper = face.AddComponent<HighLevelBlendShaper>();
            shaper.shapeNames = new[] { "Ecstasy", "Admiration", "Terror", "Amazement", "Grief", "Loathing", "Rage", "Vigilance" };
            var wheel = face.AddComponent<Circumplex>();
            wheel.blendshaper = shaper;
            wheel.position = new Vector2(-1, 0); // straight left: a quarter turn, the third emotion
            Scene.Frames(1);
            // With eight shape names, a dial of 0.25 is two of eight steps round the circle, so
            // index 2 takes the full 100.
            Assert.Equal(0.25f, wheel.dial, 3);
            Assert.Equal(100f, shaper.weights[2], 2);
            // Indices 0 and 4 are a quarter turn to either side of index 2 and are expected to get
            // no weight.
            Assert.Equal(0f, shaper.weights[0] + shaper.weights[4], 2);
            UnityEngine.Object.Destroy(face);
        }

        [Fact]
        public void GraphTexturePlotsInItsColumnAndClearsTheNext()
        {
            // The texture is 8 columns by 4 rows for values 0 to 1, with blue as the background.
            var graph = new graphTexture(8, 4, 0, 1, Color.blue);
            // A white pixel is planted in the next column to show that advance clears it.
            graph.texture.SetPixel(1, 3, Color.white);
            graph.plot(1f, Color.red); // the top row of the four, the edge rows kept clear
            graph.advance();
            Assert.Equal(Color.red, graph.texture.GetPixel(0, 3));
            Assert.Equal(Color.blue, graph.texture.GetPixel(1, 3)); // the next column is cleared to the background
            // One advance shifts the offset by one column of eight: 1 / 8 = 0.125.
            Assert.Equal(0.125f, graph.textureOffset.x, 4);
        }

        [Fact]
        public void SpaceProxyTakesItsDistanceFromTheMoonAndPlacesTheTargetSatellite()
        {
            Transform Sphere(Vector3 at) { var go = new GameObject("Sphere"); go.transform.position = at; go.AddComponent<SphereCollider>(); return go.transform; }
            var original = new RaltaTia.spaceProxy.SpaceSystem { body = Sphere(Vector3.zero), satellite = Sphere(new Vector3(3, 0, 0)), moon = Sphere(new Vector3(5, 0, 0)) };
            var target = new RaltaTia.spaceProxy.SpaceSystem { body = Sphere(new Vector3(0, 10, 0)), satellite = Sphere(Vector3.zero), moon = Sphere(new Vector3(0, 15, 0)) };
            RaltaTia.spaceProxy.RetargetSpace(ref original, ref target);
            // DistanceRadius is the body-to-moon distance in the original system: 5 from (0, 0, 0)
            // to (5, 0, 0).
            Assert.Equal(5f, original.DistanceRadius);
            // The target's body and moon are also 5 apart, so the satellite keeps its offset of
            // (3, 0, 0) from its body, giving (3, 10, 0).
            Assert.Equal(new Vector3(3, 10, 0), target.satellite.position); // same radii, so the same offset from its body
        }

        [Fact]
        public void StyleAttributePrefersTheExactSelector()
        {
            TELRIDEX_Attribute Attr(TELRIDEX_selector selector, string text)
            {
                var a = new TELRIDEX_Attribute(true);
                a._selector = selector;
                a._type = TELRIDEX_type.Text;
                a._property = TELRIDEX_property.TextColor;
                a.text = text;
                return a;
            }
            // Both attributes share type and property and differ only in selector, so the lookup
            // must choose by selector and not by position in the array.
            var style = new TELRIDEX_Style { attributes = new[] { Attr(TELRIDEX_selector.All, "exact"), Attr(TELRIDEX_selector.Default, "default") } };
            Assert.True(TELRIDEX_StyleObject.TryGetAttribute(style, TELRIDEX_selector.All, TELRIDEX_property.TextColor, TELRIDEX_type.Text, out var found));
            Assert.Equal("exact", found.text);
            // For text, the TextColor property is expected to be named "color".
            Assert.Equal("color", TELRIDEX_StyleObject.propertyName(TELRIDEX_type.Text, TELRIDEX_property.TextColor));
        }

        [Fact]
        public void SoftBoneLagsBehindItsParentAndSettles()
        {
            var root = new GameObject("Root").transform;
            var bone = new GameObject("Bone").transform;
            bone.parent = root;
            bone.localPosition = new Vector3(0, 1, 0);
            var soft = bone.gameObject.AddComponent<SoftBone>();
            Scene.Frames(1);
            // The bone rests 1 above the root, so after the move its rest world position is (1, 1,
            // 0).
            root.position = new Vector3(1, 0, 0);
            Scene.Frames(1);
            // One frame after the jump the bone has not yet reached x 1.
            Assert.True(bone.position.x < 1f);
            Scene.Frames(300, 1);
            // After 300 more frames it should have settled to within two decimal places.
            Assert.Equal(1f, bone.position.x, 2);
            UnityEngine.Object.Destroy(root.gameObject);
        }

        [Fact]
        public void SoftBoneAwayFromTheOriginKeepsItsRestRotation()
        {
            var root = new GameObject("Root").transform;
            // The root is away from the origin, so a world position used where a local one belongs
            // would show up as a turn of the bone.
            root.position = new Vector3(3, 0, 0);
            var bone = new GameObject("Bone").transform;
            bone.parent = root;
            bone.localPosition = new Vector3(0, 1, 0);
            bone.gameObject.AddComponent<SoftBone>();
            Scene.Frames(5);
            Assert.Equal(0f, Quaternion.Angle(bone.rotation, Quaternion.identity), 1);
            UnityEngine.Object.Destroy(root.gameObject);
        }

        [Fact]
        public void TurnedSpringBoneStaysAtRest()
        {
            var root = new GameObject("Root").transform;
            // Turning the root by 90 degrees checks that the rest pose is kept in the parent's
            // frame: the bone's local rotation must stay at identity.
            root.rotation = Quaternion.Euler(0, 90, 0);
            var bone = new GameObject("Bone").transform;
            bone.parent = root;
            bone.localRotation = Quaternion.identity;
            bone.gameObject.AddComponent<SpringBoneKlok>();
            Scene.Frames(5);
            Assert.Equal(0f, Quaternion.Angle(bone.localRotation, Quaternion.identity), 1);
            UnityEngine.Object.Destroy(root.gameObject);
        }
    }
}
