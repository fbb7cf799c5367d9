/*
 * Lets several bound values reach a command as one parameter: a multi-value converter copies its
 * values array into a CommandParameterCollection, which is an ordinary Collection<object>.
 */
namespace WpfApplicationFramework.View  
{  
    using System;  
    using System.Collections;  
    using System.Collections.ObjectModel;  
    using System.Globalization;  
  
    /// <summary>  
    /// This represents the command parameter collection.  
    /// </summary>  
    public sealed class CommandParameterCollection : Collection<object>  
    {  
        /// <summary>  
        /// Initializes a new instance of the CommandParameterCollection class.  
        /// </summary>  
        public CommandParameterCollection()  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the CommandParameterCollection class  
        /// with the specified parameters.  
        /// </summary>  
        /// <param name="collection">  
        /// A collection that contains parameters which is copied to the new  
        /// collection.  
        /// </param>  
        public CommandParameterCollection(IEnumerable collection)  
        {  
            // Items are added in enumeration order and nulls are kept, so values {"a", null, 3}
            // give a three-item collection in that order.
            foreach (object obj in collection)  
            {  
                this.Add(obj);  
            }  
        }  
    }  
  
    /// <summary>  
    /// Represents a converter that converts the multiple command parameters  
    /// to the value of <see cref="CommandParameterCollection"/>.  
    /// </summary>  
    public sealed class CommandParameterCollectionValueConverter :  
        MultiValueConverterBase  
    {  
        protected override object OnConvert(  
            object[] values,  
            Type targetType,  
            object parameter,  
            CultureInfo culture)  
        {  
            // If building the collection throws, for example because values is null and the
            // foreach cannot enumerate it, the converter returns null instead of a collection.
            try  
            {  
                return new CommandParameterCollection(values);  
            }  
            catch (Exception)  
            {  
                return null;  
            }  
        }  
    }  
}
