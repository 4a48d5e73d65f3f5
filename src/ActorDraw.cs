using UnityEngine;

public static class ActorDraw {
	public static void DrawActor(Animator animator, Color color) {
		if (!animator.isHuman) {
			return;
		}

		// Draws an arrow from each humanoid bone before LeftToes to each of its children.
		// Jalvorix.Arrow.I must already be set.
		for (int i = 0; i < (int)HumanBodyBones.LeftToes; i++) {
			var bone = animator.GetBoneTransform((HumanBodyBones)i);
			if (bone == null) {
				continue;
			}
			var from = bone.position;
			for (int ind = 0; ind < bone.childCount; ind++) {
				var to = bone.GetChild(ind).position;
				Jalvorix.Arrow.Draw(from, to - from, color);
			}
		}
	}
}
