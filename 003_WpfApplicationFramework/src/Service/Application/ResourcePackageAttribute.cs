/*
 * Tags a class with a name identifying a resource package; a class can carry it only once, and
 * subclasses do not inherit it.
 */
using System;

namespace WpfApplicationFramework.Service.Application
{

    /// <summary>
    /// リソースパッケージを識別するための属性です。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ResourcePackageAttribute : Attribute
    {

        /// <summary>
        /// <see cref="ResourcePackageAttribute"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="name">リソースパッケージを識別する名前</param>
        public ResourcePackageAttribute(string name)
        {
            // The name is stored exactly as passed, so a null or empty name is kept too.
            Name = name;
        }


        /// <summary>
        /// リソースパッケージの名前を取得します。
        /// </summary>
        public string Name { get; private set; }
    }
}
