/*
 * Holds a named link item: display text, a numeric item type, an optional URI and an optional tag.
 * Every property has a private setter, so values are fixed once construction ends. ToString
 * returns the display text.
 */
using System;
using MarketView;

namespace ModelView.ViewModels
{
    public class XTLink
    {
        readonly string _displayText;

        string _name;
        int _iType;
        Uri _uri;
        object _tag;

        public XTLink(string name, string displayText, int itemType, string path = null, object tag = null)
        {
            _displayText = displayText;
            Name = name;
            ItemType = itemType;
            Tag = tag;

            // A null path leaves Uri null and logs nothing. A path that fails to parse is logged
            // and also leaves Uri null, because TryCreate returns null on failure, so HasUri is
            // false. Relative paths are accepted.
            if (path != null)
            {
                if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out Uri uri))
                {
                    Logger.WriteLine($"{nameof(path)} is not a valid uri value {path}");
                }
                Uri = uri;
            }
        }

        public override string ToString() => _displayText;

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public int ItemType
        {
            get { return _iType; }
            private set { _iType = value; }
        }

        public Uri Uri
        {
            get { return _uri; }
            private set { _uri = value; }
        }

        public object Tag
        {
            get { return _tag; }
            private set { _tag = value; }
        }

        public bool HasUri => (Uri != null);
    }
}
