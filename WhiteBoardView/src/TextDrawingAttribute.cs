/*
 * Adds a string-keyed tag store to the shared settings for the text tool. Clone lets the base
 * build and fill a new TextDrawingAttribute, then copies every tag entry into it.
 */
using System;
using System.Collections.Generic;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View {
    internal class TextDrawingAttribute : DrawingAttribute {

        private readonly Dictionary<String, Object> _tags;

        public TextDrawingAttribute()
            : base(DrawingAttributeType.Text) {
            _tags = new Dictionary<String, Object>();
        }

        public Boolean HasTag(String key) {
            return _tags.ContainsKey(key);
        }

        public Object GetTag(String key) {
            // An absent key throws KeyNotFoundException, so callers check HasTag first; SetTag
            // adds a new key or overwrites an existing one.
            return _tags[key];
        }

        public void SetTag(String key, Object value) {
            _tags[key] = value;
        }

        public override DrawingAttribute Clone() {
            var attr = base.Clone() as TextDrawingAttribute;
            if(attr == null) {
                throw new InvalidOperationException();
            }

            foreach(var pair in _tags) {
                // The clone gets its own dictionary, but the tag values are the same object
                // references, so mutable values are shared between the original and the clone.
                attr.SetTag(pair.Key, pair.Value);
            }
            return attr;
        }
    }
}
