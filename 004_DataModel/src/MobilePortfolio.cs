/*
 * Holds a named list of mobile symbols, round-trips it through XmlSerializer as an XML string, and
 * checks that the portfolio and each symbol have names.
 */
using System.Collections.Generic;

namespace DataModel
{
    public class MobilePortfolio
    {
        public List<MobileSymbol> Symbols { get; set; }
        public string Name;

        public MobilePortfolio()
        {
            Symbols = new List<MobileSymbol>();
        }

        public string ToXML()
        {
            System.Xml.Serialization.XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(GetType());
            System.IO.StringWriter myWriter = new System.IO.StringWriter();
            mySerializer.Serialize(myWriter, this);
            return myWriter.ToString();
        }

        /// <summary>
        /// Deserializes into a new instance, then copies its Name and Symbols into this one,
        /// replacing the existing list reference rather than merging into it.
        /// </summary>
        public void LoadFromXML(string xmlString)
        {
            System.Xml.Serialization.XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(GetType());
            System.IO.StringReader myReader = new System.IO.StringReader(xmlString);
            MobilePortfolio p = (MobilePortfolio)mySerializer.Deserialize(myReader);

            this.Name = p.Name;
            this.Symbols = p.Symbols;
        }

        public int SymbolCount
        {
            // Throws NullReferenceException if Symbols was set to null.
            get { return Symbols.Count; }
        }

        /// <summary>
        /// Throws when the portfolio cannot be stored by the data service: it needs a name, and each
        /// symbol a name.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(Name))
                throw new System.InvalidOperationException("A mobile portfolio needs a name.");
            // A null list or any null entry fails the check, as does a blank name.
            if (Symbols == null || Symbols.Exists(s => s == null || string.IsNullOrWhiteSpace(s.Name)))
                throw new System.InvalidOperationException($"Mobile portfolio {Name} has a symbol without a name.");
        }

    }
}
