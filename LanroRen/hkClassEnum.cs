namespace LanroRen
{
    /// <summary>
    /// The class of a node. The callers name the same class in up to three families (short,
    /// hk- and hkb-prefixed); names of one class share one value, so a switch or a test matches
    /// whatever name it uses. Generator, Modifier and Unknown name kinds of node, not classes.
    /// </summary>
    public enum hkClassEnum
    {
        Unknown,
        State, hkbStateMachineStateInfo = State,
        StateMachine, hkbStateMachine = StateMachine,
        Transition, hkbStateMachineTransitionInfo = Transition,
        Blend, hkBlend = Blend, hkbBlender = Blend,
        LayerGenerator, hkbLayer = LayerGenerator,
        Clip, hkbClip = Clip,
        ModifierGenerator, hkbModifierGenerator = ModifierGenerator,
        Event, hkEvent = Event, hkbEvent = Event,
        EventTrigger, hkbEventRangeData = EventTrigger,
        GamepadConfig, hkGamepadConfig = GamepadConfig, hkbGamepadConfig = GamepadConfig,
        hkSequence, hkbSequence = hkSequence,
        hkAttribute,
        CustomGenerator, hkbCustomGenerator = CustomGenerator,
        CustomModifier, hkbCustomModifier = CustomModifier,
        CustomCondition, hkbExpressionCondition = CustomCondition,
        CustomTransitionEffect, hkbGeneratorTransitionEffect = CustomTransitionEffect,
        CustomEventPayload,
        hkbBehaviorReferenceGenerator,
        hkbVariableInfo,
        hkbCharacterStringData,
        Generator, hkGenerator = Generator,
        Modifier,
        ModifierGeneratorChildModifierSelection,
        // File nodes: the root item of a behavior, animation, character asset or terrain file.
        BehaviorFolder, hkProject = BehaviorFolder,
        AnimationFolder, Animation = AnimationFolder,
        MeshFolder, hkProduct = MeshFolder,
        TerrainFolder, hkFootprintTerrainAsset = TerrainFolder,
        TerrainHKX,
        Character,
        // Classes that the callers name but that no node here is made of.
        BSBoneSwitchGeneratorBoneData,
        EvaluateExpressionCommand,
        RootLevelContainer,
        SelectorGenerator,
        StateListener,
        hkbBehaviorGraph,
        hkbStateMachineEventPropertyArray,
        hkbVariableBindingSet,
    }

    /// <summary>
    /// The value types of a behavior variable.
    /// </summary>
    public enum hkVariableTypeEnum
    {
        Int8, Int16, Int32, Int, Bool, Boolean, Real, ObjectPointer, Pointer, Quaternion, String, Vector3, Vector4
    }

    /// <summary>
    /// The value types of a character property.
    /// </summary>
    public enum hkCharacterPropertyTypeEnum
    {
        Int8, Int16, Int32, Int, Bool, Boolean, Float, Real, String, Vector3, Vector4, Quaternion, ObjectPointer,
        Animation, BehaviorFileReference, BoneIndex, BoneIndexArray, BoneWeightArray, RagdollBoneIndex,
        RagdollBoneIndexArray, RagdollBoneWeightArray, BSObjectPointer, BSQuaternion, BSRotation, BSVectorInt8,
        BSVectorInt16, BSVectorInt32, BSVectorQuaternion, BSVectorReal, MemoryAuto, InplaceString,
        InplaceStringStrippingLFOnLoad, InplaceStringStrippingCROnLoad, FixedString, FixedStringStrippingLFOnLoad,
        FixedStringStrippingCROnLoad, StringStrippingLFOnLoad, StringStrippingCROnLoad
    }
}
