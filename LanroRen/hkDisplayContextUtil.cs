/*
 * Saves and restores a display context's enabled, cull-face and blend state on one static stack.
 * Every push and pop shares that stack, whatever the context. A state pushed for one context can
 * be popped onto another, so calls must pair in last-in, first-out order.
 */
using System.Collections.Generic;

namespace LanroRen
{
    using Havok.Graphics;

    public class hkDisplayContextState
    {
        public hkgDisplayContextCLR.EnabledState EnabledState;
        public hkgDisplayContextCLR.CullFaceMode CullFaceMode;
        public hkgDisplayContextCLR.BlendMode BlendMode;
        public bool CullFaceEnabled;
    }

    public class hkDisplayContextUtil
    {
        private static Stack<hkDisplayContextState> m_stateStack = new Stack<hkDisplayContextState>();

        public static void PushState(hkgDisplayContextCLR context)
        {
            hkDisplayContextState state = new hkDisplayContextState();
            state.EnabledState = context.getEnabledState();
            state.CullFaceMode = context.getCullfaceMode();
            state.BlendMode = context.getBlendMode();
            m_stateStack.Push(state);
        }
        public static void PopState(hkgDisplayContextCLR context)
        {            
            // Pop on an empty Stack<T> throws InvalidOperationException, so every PopState needs
            // an earlier PushState.
            hkDisplayContextState state = m_stateStack.Pop();
            context.matchState(state.EnabledState, state.CullFaceMode, state.BlendMode);
        }

    }
}
