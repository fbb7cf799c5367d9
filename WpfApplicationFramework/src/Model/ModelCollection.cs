/*
 * Keeps models in a name-keyed registry that several threads may share. Every member locks the
 * inner dictionary, so single calls do not interleave. Enumeration copies the models to a list
 * under the lock, so callers iterate a snapshot that later Add, Remove or Clear calls do not
 * change. Models are identified only by their Name, so two instances with the same name count as
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WpfApplicationFramework.Model;

namespace WpfApplicationFramework.Model
{
    public sealed class ModelCollection : IEnumerable<IModel>
    {
        /// <summary>
        /// Keyed by IModel.Name with the default case-sensitive comparison; it is also the lock
        /// object for every member.
        /// </summary>
        private readonly Dictionary<string, IModel>
            _models = new Dictionary<string, IModel>();

        #region コンストラクタ

        /// <summary>
        /// Internal, so only code in this assembly creates collections.
        /// </summary>
        internal ModelCollection()
        {
        }

        #endregion

        #region プロパティ

        public int Count
        {
            get
            {
                lock ( _models )
                {
                    return _models.Count;
                }
            }
        }

        #endregion

        #region インデクサ

#pragma warning disable 3016

        public IModel this[string name]
        {
            get
            {
                lock ( _models )
                {
                    // A missing name throws KeyNotFoundException; TryGet probes without throwing.
                    return _models[name];
                }
            }
        }

#pragma warning restore 3016

        #endregion

        #region IModel メソッド

        /// <summary>
        /// Returns false and keeps the existing model when the name is already registered; it never
        /// replaces. A null model throws NullReferenceException when its Name is read, and a null
        /// or empty name throws ArgumentException.
        /// </summary>
        public bool Add( IModel model )
        {
            string name = model.Name;
            if ( string.IsNullOrEmpty( name ) )
            {
                throw new ArgumentException(
                    "Model name not defined." );
            }

            lock ( _models )
            {
                if ( _models.ContainsKey( name ) )
                {
                    return false;
                }

                _models.Add( name, model );
                return true;
            }
        }

        public void Clear()
        {
            lock ( _models )
            {
                _models.Clear();
            }
        }

        /// <summary>
        /// Checks by name only, so a different instance with the same name returns true.
        /// </summary>
        public bool Contains( IModel model )
        {
            string name = model.Name;
            if ( string.IsNullOrEmpty( name ) )
            {
                throw new ArgumentException(
                    "Model name not defined." );
            }

            lock ( _models )
            {
                return _models.ContainsKey( name );
            }
        }

        /// <summary>
        /// Removes whatever model is registered under this model's name, even if it is a different
        /// instance.
        /// </summary>
        public bool Remove( IModel model )
        {
            string name = model.Name;
            if ( string.IsNullOrEmpty( name ) )
            {
                throw new ArgumentException(
                    "Model name not defined." );
            }

            lock ( _models )
            {
                return _models.Remove( name );
            }
        }

        /// <summary>
        /// Unlike the indexer, this rejects a null or empty name with an exception and reports a
        /// missing name by returning false.
        /// </summary>
        public bool TryGet( string name, out IModel model )
        {
            if ( name == null )
            {
                throw new ArgumentNullException( "name",
                    "'name' argument is null." );
            }

            if ( name.Length == 0 )
            {
                throw new ArgumentException(
                    "'name' argument is invalid.", "name" );
            }

            lock ( _models )
            {
                return _models.TryGetValue( name, out model );
            }
        }

        #endregion

        #region イテレータ

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock ( _models )
            {
                // Forwards to the generic enumerator; the nested lock is taken again by the same
                // thread, which Monitor allows.
                return ( (IEnumerable<IModel>)this ).GetEnumerator();
            }
        }

        IEnumerator<IModel> IEnumerable<IModel>.GetEnumerator()
        {
            lock ( _models )
            {
                // Copies the values while locked and returns the list's enumerator, so the lock is
                // released before the caller iterates.
                var array = new List<IModel>( _models.Count );
                foreach ( var kvp in _models )
                {
                    array.Add( kvp.Value );
                }

                return array.GetEnumerator();
            }
        }

        #endregion
    }
}
