// Stand-in for the game's animated-model renderer data (animations, their key frames and the model
// skeletons they bind to). Nothing is animated or drawn: an animation holds no key frames.
using System.Collections.Generic;

public class AnimModelSkeleton
{
}

public class AnimModelSkeletonInstance
{
    public AnimModelSkeleton m_skeleton = new AnimModelSkeleton();
}

public class KeyFrame
{
    public void buildBoneIndices(AnimModelSkeleton skeleton)
    {
    }
}

public class Animation
{
    public List<KeyFrame> m_keyFrames = new List<KeyFrame>();

    public Animation clone()
    {
        Animation copy = new Animation();
        copy.m_keyFrames.AddRange(m_keyFrames);
        return copy;
    }
}
