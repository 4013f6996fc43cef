/*
 * Fills the static setting tables from XML. Each table name goes to the caller's reader function,
 * and the returned XML is flattened into one Hashtable per row element. The matching class's Load
 * then builds records from those rows. A reader that returns null gives a null list, which
 * _GAMEDATA_<K, T>.Load treats as keeping the data already loaded.
 */
namespace TELRELIN.GameData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Loads the setting tables: XML1 holds every table the screens read (patch mode loads only
    /// it), XML2 the rest. A table is read as its rows' attributes.
    /// </summary>
    public class _GAMEDATA_
    {
        public enum StoryType : byte
        {
            MAIN_STORY = 1,
            ADVENTURER_STORY,
            CONNECT_STORY
        }

        public enum Fintype : byte
        {
        }

        public static void LoadDataFromXML1(Func<string, XmlTextReader> reader)
        {
            _STRINGDATA_.Load(ReadTable(reader, "string"));
            _HERODATA_.Load(ReadTable(reader, "hero"));
            _ITEMDATA_.Load(ReadTable(reader, "item"));
            _EXPDATA_.Load(ReadTable(reader, "exp"));
            _ATTRIBDATA_.Load(ReadTable(reader, "attrib"));
            _COLORDATA_.Load(ReadTable(reader, "color"));
            _MAGICDATA_.Load(ReadTable(reader, "magic"));
            _VESTIGESDATA_.Load(ReadTable(reader, "vestiges"));
            _POINTDATA_.Load(ReadTable(reader, "point"));
            _DIALOGDATA_.Load(ReadTable(reader, "dialog"));
            _PRICEDATA_.Load(ReadTable(reader, "price"));
            _RELATIONDATA_.Load(ReadTable(reader, "relation"));
            _STORYDATA_.Load(ReadTable(reader, "story"));
            _PECULIARITYDATA_.Load(ReadTable(reader, "peculiarity"));
        }

        public static void LoadDataFromXML2(Func<string, XmlTextReader> reader)
        {
            _EFFECTDATA_.Load(ReadTable(reader, "effect"));
            _SDIALOGDATA_.Load(ReadTable(reader, "sdialog"));
            _DRAWCARDDATA_.Load(ReadTable(reader, "drawcard"));
        }

        /// <summary>
        /// Each row element gives one Hashtable of its attributes; no reader gives null.
        /// </summary>
        private static List<Hashtable> ReadTable(Func<string, XmlTextReader> reader, string name)
        {
            // The using block disposes the returned reader once the table has been read.
            XmlTextReader xml = reader(name);
            if (xml == null)
            {
                return null;
            }
            List<Hashtable> rows = new List<Hashtable>();
            using (xml)
            {
                while (xml.Read())
                {
                    // Only elements named row become rows, at any depth; text and all other
                    // elements are skipped.
                    if (xml.NodeType != XmlNodeType.Element || xml.Name != "row")
                    {
                        continue;
                    }
                    Hashtable row = new Hashtable();
                    // Attribute names become keys and the values stay strings. A row element with
                    // no attributes yields an empty Hashtable.
                    while (xml.MoveToNextAttribute())
                    {
                        row[xml.Name] = xml.Value;
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
