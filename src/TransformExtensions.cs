/*
 * Extension methods for reading and setting a Transform's position, scale and rotation one
 * component at a time. Each setter copies the Vector3, changes the wanted fields and assigns it
 * back, because Transform properties return struct copies. The defaults differ between overloads:
 * SetPosition with a Vector3 uses local space by default, while the float overload and SetX and
 * SetY always use world space.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static Vector3 GetPosition(this Transform tf)
    {
        return tf.position;
    }

    public static float GetPosX(this Transform tf)
    {
        return tf.position.x;
    }

    public static float GetPosY(this Transform tf)
    {
        return tf.position.y;
    }

    public static float GetLocalPosY(this Transform tf)
    {
        return tf.localPosition.y;
    }

    public static void SetPosition(this Transform tf, Vector3 pos, Space space = Space.Self)
    {
        if (space == Space.Self)
            tf.localPosition = pos;
        else
            tf.position = pos;
    }

    /// <summary>
    /// z defaults to 0, so the world z is overwritten unless a value is passed.
    /// </summary>
    public static void SetPosition(this Transform tf, float x, float y, float z = 0.0f)
    {
        var pos = tf.position;
        pos.x = x;
        pos.y = y;
        pos.z = z;
        tf.position = pos;
    }

    public static void SetX(this Transform tf, float x)
    {
        var pos = tf.position;
        pos.x = x;
        tf.position = pos;
    }

    public static void SetY(this Transform tf, float y)
    {
        var pos = tf.position;
        pos.y = y;
        tf.position = pos;
    }

    public static void SetLocalPosition(this Transform tf, Vector3 pos)
    {
        tf.localPosition = pos;
    }

    public static void SetLocalY(this Transform tf, float y)
    {
        var pos = tf.localPosition;
        pos.y = y;
        tf.localPosition = pos;
    }

    public static void SetLocalZ(this Transform tf, float z)
    {
        var pos = tf.localPosition;
        pos.z = z;
        tf.localPosition = pos;
    }

    public static Vector3 GetScale(this Transform tf)
    {
        return tf.localScale;
    }

    public static float GetScaleX(this Transform tf)
    {
        return tf.localScale.x;
    }

    public static float GetScaleY(this Transform tf)
    {
        return tf.localScale.y;
    }


    /// <summary>
    /// This sets a uniform scale, so 2 gives (2, 2, 2).
    /// </summary>
    public static void SetScale(this Transform tf, float scale)
    {
        tf.localScale = Vector3.one * scale;
    }

    public static void SetScale(this Transform tf, Vector3 scale)
    {
        tf.localScale = scale;
    }

    public static void SetScaleX(this Transform tf, float x)
    {
        var scale = tf.localScale;
        scale.x = x;
        tf.localScale = scale;
    }

    public static void SetScaleY(this Transform tf, float y)
    {
        var scale = tf.localScale;
        scale.y = y;
        tf.localScale = scale;
    }

    /// <summary>
    /// The z scale is reset to 1.
    /// </summary>
    public static void SetScale(this Transform tf, float x, float y)
    {
        tf.localScale = new Vector3(x, y, 1.0f);
    }

    /// <summary>
    /// Returns the world rotation as Euler angles in degrees.
    /// </summary>
    public static Vector3 GetRotation(this Transform tf)
    {
        return tf.rotation.eulerAngles;
    }

    public static void SetRotation(this Transform tf, Vector3 rot, Space space = Space.Self)
    {
        if (space == Space.Self)
            tf.localRotation = Quaternion.Euler(rot);
        else
            tf.rotation = Quaternion.Euler(rot);
    }

    /// <summary>
    /// Maps Unity's 0 to 360 z angle into the range -180 to 180. For example, 270 becomes -90 and
    /// 180 becomes -180.
    /// </summary>
    public static float GetRotation2D(this Transform tf, Space space = Space.Self)
    {
        float rot = space == Space.Self ?
            tf.localRotation.eulerAngles.z : tf.rotation.eulerAngles.z;
        if (rot >= 180)
            rot -= 360;

        return rot;
    }

    /// <summary>
    /// Only a z rotation is set, so any x or y rotation is discarded.
    /// </summary>
    public static void SetRotation2D(this Transform tf, float rot, Space space = Space.Self)
    {
        if (space == Space.Self)
            tf.localRotation = Quaternion.Euler(Vector3.forward * rot);
        else
            tf.rotation = Quaternion.Euler(Vector3.forward * rot);
    }

}
