/*
 * Checks face-bone shaping and mesh-part swapping on a small head skeleton parsed from text. The
 * constructor builds a fresh skeleton for every test, because xUnit creates a new class instance
 * per test. Figure maps node 1 to the nose and node 2 to both eyes, so shaping Eye_L also drives
 * Eye_R as its mirror. Face builds bone data with an x position offset and a y rotation offset per
 * named node, and Near and Turned compare results within small tolerances.
 */
using System.Collections.Generic;
using ALLATRO.Nuwa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Parts
{
    // Face-bone shaping and part swap and colour (002 FigureObject, FigurePoint, FigureMeshPart).
    public class FigureTests
    {
        /// <summary>
        /// Indentation gives the hierarchy, and a ": Transform" line sets values on the node above
        /// it. The eyes sit at mirrored x values of 0.03 and -0.03, and Hair_Nose starts at the
        /// same place as Nose.
        /// </summary>
        const string Skeleton = @"
Head
  Root_0
    Nose
      : Transform localPosition=0,0.1,0.2
    Hair_Nose
      : Transform localPosition=0,0.1,0.2
    Eye_L
      : Transform localPosition=0.03,0.2,0.1
    Eye_R
      : Transform localPosition=-0.03,0.2,0.1
";
        /// <summary>
        /// Rebuilt by the constructor for each test, so changes to the bones never leak between
        /// tests.
        /// </summary>
        Transform head, nose, hairNose, eyeL, eyeR;

        public FigureTests()
        {
            PlayerLoop.Reset();
            head = PrefabFile.Parse(Skeleton).transform;
            nose = head.Find("Root_0/Nose");
            hairNose = head.Find("Root_0/Hair_Nose");
            eyeL = head.Find("Root_0/Eye_L");
            eyeR = head.Find("Root_0/Eye_R");
        }

        /// <summary>
        /// The ';' in the second path joins both eyes into one group, so data named for Eye_L
        /// applies to the pair.
        /// </summary>
        FigureObject Figure() => new FigureObject(GenderType.Male, head, head.Find("Root_0"), new[]
        {
            new NodeInfoData { m_id = 1, m_path = "Root_0/Nose" },
            new NodeInfoData { m_id = 2, m_path = "Root_0/Eye_L;Root_0/Eye_R" },
        });

        // Per node: position x offset and rotation y offset.
        static BonePointData Face(params (string name, double x, double rotY)[] nodes)
        {
            // Each node gets three axis values: index 0 carries the x position offset, index 1 the
            // y rotation offset, and index 2 stays at its default. The ChangeForm test reads the
            // rotation back from index 1.
            var data = new BonePointData { m_name = new List<string>(), m_faceNodeDatas = new AxisValueData[nodes.Length][] };
            for (int i = 0; i < nodes.Length; i++)
            {
                data.m_name.Add(nodes[i].name);
                data.m_faceNodeDatas[i] = new[] { new AxisValueData(nodes[i].x, 0, 0), new AxisValueData(0, nodes[i].rotY, 0), new AxisValueData() };
            }
            return data;
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"{expected} != {actual}");
        static void Turned(float y, Transform t) => Assert.True(Quaternion.Angle(Quaternion.Euler(0, y, 0), t.localRotation) < 0.01f, $"{y} != {t.localEulerAngles}");

        [Fact]
        public void SetAllBone_offsets_every_point_from_its_start_and_mirrors_pairs()
        {
            Figure().SetAllBone(Face(("Nose", 0.01, 0), ("Eye_L", 0.02, 10)));

            // Worked through: Nose moves +0.01 in x from (0, 0.1, 0.2). Eye_L moves from x 0.03 to
            // 0.05 and turns 10. Eye_R mirrors it, moving from x -0.03 to -0.05 and turning -10,
            // with its scale kept at one.
            Near(new Vector3(0.01f, 0.1f, 0.2f), nose.localPosition);
            Near(nose.localPosition, hairNose.localPosition);
            Near(new Vector3(0.05f, 0.2f, 0.1f), eyeL.localPosition);
            Near(new Vector3(-0.05f, 0.2f, 0.1f), eyeR.localPosition);
            Turned(10, eyeL);
            Turned(-10, eyeR);
            Near(Vector3.one, eyeR.localScale);
        }

        [Fact]
        public void SetPartBone_leaves_points_it_does_not_name()
        {
            var figure = Figure();
            figure.SetAllBone(Face(("Nose", 0.01, 0), ("Eye_L", 0, 0)));

            // Only Eye_L is named, so the nose keeps the 0.01 offset from SetAllBone while the eye
            // pair moves to ±0.05.
            figure.SetPartBone(Face(("Eye_L", 0.02, 0)));

            Near(new Vector3(0.01f, 0.1f, 0.2f), nose.localPosition);
            Near(new Vector3(-0.05f, 0.2f, 0.1f), eyeR.localPosition);
        }

        [Fact]
        public void ChangeForm_sets_one_axis_of_the_chosen_group()
        {
            var figure = Figure();
            figure.SetAllBone(Face(("Nose", 0, 0), ("Eye_L", 0.02, 0)));
            var eyes = figure.Point["Eye_L"];

            // With the group's option axis set to rotation, ChangeForm_2(15) writes 15 into the
            // rotation value and turns the eyes to 15 and -15. The 0.02 position offset stays
            // untouched.
            eyes.OptionAxisType = AxisType.Rotation;
            eyes.ChangeForm_2(15);

            Turned(15, eyeL);
            Turned(-15, eyeR);
            Near(new Vector3(0.05f, 0.2f, 0.1f), eyeL.localPosition);
            Assert.Equal(15, eyes.AxisValueDatas[1].y);
        }

        // A caller's part: shows the figure's head, as AvatarModel does, and wears meshes under it.
        class Part : FigureMeshPart
        {
            public Part(FigureObject owner) : base(owner, 0)
            {
                owner.SetAction(true);
                // Parenting to the Root_0 bone object is why a worn mesh ends up under Root_0, as
                // the test checks through second.parent.
                Parent = owner.Bones.GetBoneObject("Root_0");
            }
            public void Wear(Transform mesh) => SetPartMeshData(mesh);
        }

        /// <summary>
        /// Every renderer starts out bound to the hair's own Nose and Tip_Nose. Wearing rebinds
        /// Nose to the skeleton bone of that name, while Tip_Nose, which has no skeleton bone,
        /// stays the hair's own.
        /// </summary>
        static Transform Hair(string name)
        {
            var hair = PrefabFile.Parse($"{name}\n  Nose\n  Tip_Nose\n  Strands\n    : SkinnedMeshRenderer\n  Fringe\n    : SkinnedMeshRenderer\n").transform;
            foreach (var r in hair.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                r.rootBone = hair.Find("Nose");
                r.bones = new[] { hair.Find("Nose"), hair.Find("Tip_Nose") };
            }
            return hair;
        }

        [Fact]
        public void A_worn_mesh_is_bound_to_the_skeleton_and_the_colour_read_from_the_genders_material()
        {
            var male = new Material(Shader.Find("Standard"));
            male.SetColor("_HairColor", Color.red);
            var part = new Part(Figure())
            {
                ColorData = new PartColorData { m_material = new[] { new Material(Shader.Find("Standard")), male }, m_materialsIndexName = new[] { "_Color", "_HairColor" } }
            };
            var first = Hair("Hair_1");
            var second = Hair("Hair_2");

            // Wearing a second mesh deactivates the first and parents the second under Root_0.
            part.Wear(first);
            part.Wear(second);

            Assert.False(first.gameObject.activeSelf);
            Assert.Same(head.Find("Root_0"), second.parent);
            var strands = second.Find("Strands").GetComponent<SkinnedMeshRenderer>();
            Assert.Same(nose, strands.rootBone);
            Assert.Same(nose, strands.bones[0]);
            Assert.Same(second.Find("Tip_Nose"), strands.bones[1]);
            // After the skeleton's nose moves and one frame runs, the hair's Tip_Nose sits at the
            // nose's new local position.
            nose.localPosition = new Vector3(0, 0.3f, 0);
            PlayerLoop.Step();
            Near(nose.localPosition, second.Find("Tip_Nose").localPosition);
            // For this male figure, the colour comes from the second material under the second
            // property name, _HairColor, which was set to red.
            Assert.Equal(Color.red, part.GetColor());
        }

        [Fact]
        public void A_renderer_already_on_the_skeleton_does_not_stop_the_others_being_bound()
        {
            var hair = Hair("Hair_1");
            var part = new Part(Figure());
            // Strands is already bound to the skeleton's nose, yet Fringe must still be rebound
            // when the hair is worn.
            hair.Find("Strands").GetComponent<SkinnedMeshRenderer>().rootBone = nose;

            part.Wear(hair);

            Assert.Same(nose, hair.Find("Fringe").GetComponent<SkinnedMeshRenderer>().rootBone);
        }
    }
}
