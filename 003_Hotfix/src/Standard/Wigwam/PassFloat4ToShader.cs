/*
 * Takes the Vector4 carried by each "ChangeShaderParams" message and sets it as the
 * _AntiDistortionParams shader property on a mesh renderer. Awake finds the renderer on the first
 * extra-data entry and registers the listener. OnDestroy removes the listener so the dispatcher
 * stops calling into this behaviour once it is gone.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using com.ootii.Messages;

namespace Hotfix.Standard.Wigwam
{
    public class PassFloat4ToShader : XRBehaviour
    {
        string[] InputSizeAndNotDistortSizeStrings;

        Vector4 InputSizeAndNotDistortSize = Vector4.zero;

        /// <summary>
        /// One block is reused for every update: SetVector overwrites the single property, and
        /// SetPropertyBlock applies it to this renderer alone while leaving the shared material
        /// unchanged.
        /// </summary>
        MaterialPropertyBlock props = new MaterialPropertyBlock();

        MeshRenderer renderer;

        public override void Awake()
        {
            renderer = BaseMono.ExtralDatas[0].parama.gameObject.GetComponent<MeshRenderer>();
            MessageDispatcher.AddListener("ChangeShaderParams", OnRecieveChangeShaderParams);
        }

        public override void OnDestroy()
        {
            MessageDispatcher.RemoveListener("ChangeShaderParams", OnRecieveChangeShaderParams);
        }

        public void OnRecieveChangeShaderParams(IMessage rMessage)
        {
            // This unboxing cast throws InvalidCastException if the message Data is anything other
            // than a boxed Vector4.
            Vector4 _InputSizeAndNotDistortSize = (Vector4)rMessage.Data;
            setSwitchResolutionShader(_InputSizeAndNotDistortSize);
        }

        public void setSwitchResolutionShader(Vector4 InputSizeAndNotDistortSize)
        {
            props.SetVector("_AntiDistortionParams", InputSizeAndNotDistortSize);
            renderer.SetPropertyBlock(props);
        }

        private void getInputSizeAndNotDistortSize(string inStr)
        {
            InputSizeAndNotDistortSizeStrings = BaseMono.OtherData.Split(',');
            for (int i = 0; i < 4; i++)
            {
                InputSizeAndNotDistortSize[i] = float.Parse(InputSizeAndNotDistortSizeStrings[i]);
            }
        }
    }
}
