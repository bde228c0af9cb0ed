/*
 * PhotoState lists none, photo and video, and Loading lists upload states; each enum starts at
 * none, 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public enum PhotoState
    {
        none,
        photo,
        video
    }
    public enum Loading
    {
        none,
        upLoading, //正在上传
        uploadSuccessful,//上传成功
        uploadFail,  // 上传失败
    }
}
