/*
 * Lets an object report whether it uses a given sprite collection, and rebuild when asked to.
 */
using UnityEngine;

#region Interfaces

namespace tk2dRuntime {
public interface ISpriteCollectionForceBuild {
	bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
	void ForceBuild();
}
}
#endregion
