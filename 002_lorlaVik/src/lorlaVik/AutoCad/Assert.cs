namespace lorlaVik.AutoCad
{
    using System;

    /// <summary>
    /// Assert扩展类
    /// </summary>
    internal static class Assert
    {
        /// <summary>
        /// 判断是否为空
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="paramName"></param>
        public static void IsNotNull<T>(T obj, string paramName) where T : class
        {
            if (obj == null)
            {
                // Thrown with paramName so the caller sees which argument was null.
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// 判断字符串是否为空或者空格
        /// </summary>
        /// <param name="str">指定的字符串</param>
        /// <param name="paramName"></param>
        public static void IsNotNullOrWhiteSpace(string str, string paramName)
        {
            // Rejects null, "" and whitespace-only strings alike.
            if (string.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentException("eNullOrWhiteSpace", paramName);
            }
        }
    }

}
