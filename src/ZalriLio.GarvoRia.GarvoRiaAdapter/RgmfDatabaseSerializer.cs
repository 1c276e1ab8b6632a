/*
 * Reads and writes an indented text format for a database model, in which each entry is `key =
 * value` and the first character of the value selects its kind: a quoted or plain string, `(` for
 * an object list, `[` for a string list, `<` for a list of bags, or `{` for a bag of properties.
 * The Serialize methods build text recursively and indent two spaces per level. The Consume
 * methods mirror them with a recursive-descent parser over one StringConsumer, whose offset is the
 * only shared state and only moves forward. Each Consume method expects the cursor at its opening
 * character and leaves it just past its closing one, so the order of calls follows the text
 * exactly.
 */
using System.Text;
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public class RgmfDatabaseSerializer : DatabaseSerializerBase
    {
        public RgmfDatabaseSerializer(DbSpecificInterfaces.IObjectToFilenameMapper folderFilenameMapper)
            : base(folderFilenameMapper)
        {
        }

        public override string Name => "rgmf";

        /// <summary>
        /// The three entries must come in exactly this order with these keys, and each key is
        /// asserted before any value is converted. Objects in the file carry only the last part of
        /// their full name, because SerializeDatabaseObject writes FullName.Last(). The built
        /// database goes through FixUpObjectReferencesToIncludeParentObjects before it is returned.
        /// </summary>
        public override Database DatabaseFromFile(FileContents file)
        {
            var consumer = new StringConsumer(file.Contents);
            var prop1 = ConsumeProperty(consumer);
            RgcAssertions.FailIf(prop1.Key != "database-engine", SensitiveString.From($"prop1.Key != database-engine"));

            var prop2 = ConsumeProperty(consumer);
            RgcAssertions.FailIf(prop2.Key != "database-properties", SensitiveString.From($"prop2.Key != database-properties"));

            var prop3 = ConsumeProperty(consumer);
            RgcAssertions.FailIf(prop3.Key != "objects", SensitiveString.From($"prop3.Key != objects"));

            var engineName = new EngineName(prop1.Value.AsString());
            var dbLevelProperties = prop2.Value.AsPropertyDictionary();
            var objects = prop3.Value.AsDatabaseObjectList();

            return new Database(engineName, dbLevelProperties, objects).FixUpObjectReferencesToIncludeParentObjects();
        }

        /// <summary>
        /// Writes the three entries that DatabaseFromFile expects, in the same order and at zero
        /// indent. Each writer returns text ending in a newline, so plain concatenation keeps every
        /// entry on its own lines.
        /// </summary>
        public override FileContents DatabaseToFile(Database database, GenericOptions serializerOptions)
        {
            var indent = "";
            var engineName = SerializeStringProperty(indent, "database-engine", database.EngineName.JdbcString);
            var dbLevelProps = SerializePropertyBag(indent, "database-properties", database.DatabaseLevelProperties);
            var objects = SerializeDatabaseObjectList(indent, "objects", database.Objects);

            return new FileContents(engineName + dbLevelProps + objects);
        }

        /// <summary>
        /// Parses one `name = value` entry. Leading whitespace, including blank lines, is skipped,
        /// and the separator must be exactly a space, `=` and a space. The next character is only
        /// peeked, because each value parser expects its own opening character. Line ends are
        /// handled differently by kind: a quoted string consumes its newline here, plain and empty
        /// values leave it for the next SkipOverWhitespace, and string arrays consume the newline
        /// after `]`.
        /// </summary>
        private KeyValuePair<PropertyName, Api.Model.Properties.Property> ConsumeProperty(StringConsumer consumer)
        {
            consumer.SkipOverWhitespace();
            var propName = consumer.ConsumePropertyName();

            consumer.ExpectChar(' ');
            consumer.ExpectChar('=');
            consumer.ExpectChar(' ');

            Api.Model.Properties.Property value;

            switch (consumer.PeekChar())
            {
                case '"':
                    value = ConsumeMaybeMultilineString(consumer);
                    consumer.ExpectNewline();
                    break;
                case '(':
                    value = ConsumeDatabaseObjectList(consumer);
                    break;
                case '[':
                    value = ConsumeStringArray(consumer);
                    break;
                case '<':
                    value = ConsumePropertyBagArray(consumer);
                    break;
                case '{':
                    value = ConsumePropertyBag(consumer);
                    break;
                // A line break right after `= ` means an empty string and nothing is consumed;
                // this is how SerializeStringValue writes an empty value.
                case '\n':
                case '\r':
                    value = "".AsProperty();
                    break;
                default:
                    // Any other first character starts a plain value that runs to the end of the
                    // line, and the line break itself stays unread.
                    value = consumer.ConsumeToEndOfLine().AsProperty();
                    break;
            }

            return new KeyValuePair<PropertyName, Api.Model.Properties.Property>(propName, value);
        }

        /// <summary>
        /// A quoted value is a multiline block only when it opens with three quotes, and the
        /// variant with a trailing hyphen drops trailing line breaks. A value starting with one or
        /// two quotes is taken literally to the end of the line, quotes included.
        /// </summary>
        private Api.Model.Properties.Property ConsumeMaybeMultilineString(StringConsumer consumer)
        {
            if (consumer.PeekChars(4) == "\"\"\"-")
            {
                return ConsumeMultilineString(consumer, true);
            }
            else if (consumer.PeekChars(3) == "\"\"\"")
            {
                return ConsumeMultilineString(consumer, false);
            }
            else
            {
                return consumer.ConsumeToEndOfLine().AsProperty();
            }
        }

        /// <summary>
        /// The opening marker must be followed by a line break that is not part of the value. The
        /// regex requires at least one whitespace character before the closing quotes and keeps
        /// that whitespace in the value. Example: a block opened with the hyphen marker, holding
        /// lines a and b, gives "a\nb\n" from the regex and "a\nb" after the trim; with the plain
        /// marker the "a\nb\n" is kept.
        /// </summary>
        private StringProperty ConsumeMultilineString(StringConsumer consumer, bool strip)
        {
            consumer.ExpectChars("\"\"\"");
            if (strip)
            {
                consumer.ExpectChar('-');
            }
            consumer.ExpectNewline();

            // the entire content plus one whitespace character, up to a closing quote that isn't preceded by a backslash
            var str = consumer.ConsumeRegex(new Regex(@".*?\s+(?=(?<!\\)"""""")", RegexOptions.Singleline));

            // Undoes the writer's escape, so content may contain three quotes in a row; the
            // lookbehind above skips these escaped runs when it looks for the closing marker.
            str = str.Replace(@"\""""""", @"""""""");

            if (strip)
            {
                // Only line-break characters are trimmed, so a trailing space or tab before the
                // final newline survives. This pairs with SerializeStringValue adding one newline
                // when the value did not end with one.
                str = str.TrimEnd('\n', '\r');
            }

            consumer.ExpectChars("\"\"\"");

            return str.AsProperty();
        }

        /// <summary>
        /// Reads a `[` list that holds one string per line. A line break is required after `[`, and
        /// every element, the closing `]` included, must be followed by a line break that this
        /// method consumes itself. Indentation is skipped without crossing line ends, so a line
        /// holding only indentation yields an empty string element.
        /// </summary>
        private PropertyArray ConsumeStringArray(StringConsumer consumer)
        {
            var list = new List<Api.Model.Properties.Property>();

            consumer.ExpectChar('[');
            consumer.ExpectNewline();

            var end = false;
            while (!end)
            {
                consumer.SkipOverWhitespace(false);
                switch (consumer.PeekChar())
                {
                    case ']':
                        consumer.ConsumeChar();
                        end = true;
                        break;
                    case '"':
                        list.Add(ConsumeMaybeMultilineString(consumer));
                        break;
                    case '\n':
                    case '\r':
                        list.Add("".AsProperty());
                        break;
                    default:
                        list.Add(consumer.ConsumeToEndOfLine().AsProperty());
                        break;
                }
                consumer.ExpectNewline();
            }

            return new PropertyArray(list);
        }

        /// <summary>
        /// Reads `{` bags until `&gt;` and skips whitespace and blank lines between them, so the
        /// blank line the writer puts after each bag does no harm. Each element goes through
        /// ConsumePropertyBag, so a bag with string name and objectType entries comes back as a
        /// database object, not a bag.
        /// </summary>
        private PropertyArray ConsumePropertyBagArray(StringConsumer consumer)
        {
            var list = new List<Api.Model.Properties.Property>();

            consumer.ExpectChar('<');

            var end = false;
            while (!end)
            {
                consumer.SkipOverWhitespace();
                if (consumer.PeekChar() == '>')
                {
                    consumer.ConsumeChar();
                    end = true;
                }
                else
                {
                    list.Add(ConsumePropertyBag(consumer));
                }
            }

            return new PropertyArray(list);
        }

        /// <summary>
        /// Reads entries until `}`; a repeated key keeps its last value because the dictionary
        /// indexer overwrites.
        /// </summary>
        private Api.Model.Properties.Property ConsumePropertyBag(StringConsumer consumer)
        {
            var props = new Dictionary<PropertyName, Api.Model.Properties.Property>();

            consumer.ExpectChar('{');
            var end = false;
            while (!end)
            {
                consumer.SkipOverWhitespace();
                if (consumer.PeekChar() == '}')
                {
                    consumer.ConsumeChar();
                    end = true;
                }
                else
                {
                    var (key, value) = ConsumeProperty(consumer);
                    props[key] = value;
                }
            }

            // This reverses SerializeInlineDatabaseObject: name and objectType become the object's
            // reference, with the name parsed by ObjectNameParser, and the remaining entries
            // become its properties. If either key is missing or not a plain string, the result is
            // a PropertyBag that keeps all its entries.
            if (props.TryGetValue("name", out var name) &&
                name is StringProperty nameString &&
                props.TryGetValue("objectType", out var objectType) &&
                objectType is StringProperty objectTypeString)
            {
                props.Remove("name");
                props.Remove("objectType");

                return new DatabaseObjectProperty(new DatabaseObject(new DomainTypes.Model.ObjectReference(new ObjectType(objectTypeString.String), ObjectNameParser.Parse(nameString.String)), new PropertyDictionary(props)));
            }
            else
            {
                return new Model.Properties.PropertyBag(new PropertyDictionary(props));
            }
        }

        /// <summary>
        /// Reads bare objects until `)`, and the line end after the parenthesis is left unread.
        /// </summary>
        private Api.Model.Properties.Property ConsumeDatabaseObjectList(StringConsumer consumer)
        {
            consumer.ExpectChar('(');
            var objs = new List<DatabaseObject>();

            var end = false;
            while (!end)
            {
                consumer.SkipOverWhitespace();
                if (consumer.PeekChar() == ')')
                {
                    consumer.ConsumeChar();
                    end = true;
                }
                else
                {
                    objs.Add(ConsumeDatabaseObject(consumer));
                }
            }

            return new DatabaseObjectListProperty(new DatabaseObjectList(objs));
        }

        /// <summary>
        /// A bare object is `type name {entries}`. The type is a run of word characters and
        /// hyphens, and the name is matched by NameRegex, with its raw text, quotes included,
        /// handed to ObjectNameParser. Whitespace, including line breaks, may separate the parts.
        /// </summary>
        private DatabaseObject ConsumeDatabaseObject(StringConsumer consumer)
        {
            var type = consumer.ConsumePropertyName();
            consumer.SkipOverWhitespace();
            var name = ObjectNameParser.Parse(consumer.ConsumeObjectName());
            var builder = new DatabaseObjectBuilder(new ObjectType(type), name);

            consumer.SkipOverWhitespace();
            consumer.ExpectChar('{');

            var end = false;
            while (!end)
            {
                consumer.SkipOverWhitespace();
                if (consumer.PeekChar() == '}')
                {
                    consumer.ConsumeChar();
                    end = true;
                    break;
                }
                var (key, value) = ConsumeProperty(consumer);
                builder.WithProperty(key, value);
            }
            return builder.Build();
        }

        /// <summary>
        /// Produces one `key = value` line. SerializeStringValue may turn the value into a block,
        /// in which case the final newline follows the block's closing quotes.
        /// </summary>
        private string SerializeStringProperty(string indent, string key, string value)
        {
            return $"{indent}{key} = {SerializeStringValue(value)}\n";
        }

        /// <summary>
        /// Returns the value unchanged or as a triple-quoted block. The opening characters tested
        /// are the ones the readers treat as openers or as the array terminator, and a leading
        /// whitespace character would be skipped on read. An empty value stays as it is and reads
        /// back through the empty-value case.
        /// </summary>
        private static string SerializeStringValue(string value)
        {
            // turn this into a multiline string if it contains a newline, or if the original string starts with something that could trip us over when reading
            bool shouldSerializeAsMultiLine =
                value.Any(x => x == '\r' || x == '\n') ||
                value.StartsWith('[') ||
                value.StartsWith(']') ||
                value.StartsWith('{') ||
                value.StartsWith('(') ||
                value.StartsWith('<') ||
                value.StartsWith($"\"\"\"") ||
                (value.Length > 0 && char.IsWhiteSpace(value[0]));
            if (!shouldSerializeAsMultiLine)
            {
                return value;
            }

            // Prefixing each run of three quotes with a backslash keeps the reader's lookbehind
            // from taking it as the closing marker, and ConsumeMultilineString reverses this.
            value = value.Replace($"\"\"\"", @"\""""""");

            // The value cannot be empty here, because every condition above needs at least one
            // character. A value ending in a line break already supplies the whitespace the reader
            // needs and uses the keeping marker. Otherwise a newline is added and the hyphen
            // marker strips it on read. Example: "a\nb" is written with the hyphen marker, then
            // lines a and b and the closing quotes, and reads back as "a\nb". "x\n" uses the plain
            // marker and reads back as "x\n".
            var trailingNewline = value[^1] == '\r' || value[^1] == '\n';

            var closingNewline = trailingNewline ? "" : "\n";
            var startMarker = trailingNewline ? $"\"\"\"" : $"\"\"\"-";

            return $"{startMarker}\n{value}{closingNewline}\"\"\"";
        }

        /// <summary>
        /// Objects go one level deeper than the `(` line, and the `)` line returns to the caller's
        /// indent without consuming anything after it.
        /// </summary>
        private string SerializeDatabaseObjectList(string indent, string key, IDatabaseObjectList value)
        {
            var s = new StringBuilder();
            s.Append($"{indent}{key} = (\n");
            foreach (var obj in value)
            {
                s.Append(SerializeDatabaseObject(indent + "  ", obj));
            }
            s.Append($"{indent})\n");
            return s.ToString();
        }

        /// <summary>
        /// Each element gets its own line one level deeper, and these line breaks are what
        /// ConsumeStringArray expects after each element.
        /// </summary>
        private string SerializeStringArrayProperty(string indent, string key, IReadOnlyList<StringProperty> array)
        {
            var s = new StringBuilder();
            s.Append($"{indent}{key} = [\n");
            foreach (var str in array)
            {
                s.Append($"{indent + "  "}{SerializeStringValue(str.String)}\n");
            }
            s.Append($"{indent}]\n");
            return s.ToString();
        }

        /// <summary>
        /// Each bag is its `{` block one level deeper followed by an extra newline, which leaves a
        /// blank line between bags.
        /// </summary>
        private string SerializeBagArrayProperty(string indent, string key, IReadOnlyList<Model.Properties.PropertyBag> array)
        {
            var s = new StringBuilder();
            s.Append($"{indent}{key} = <\n");
            foreach (var bag in array)
            {
                s.Append($"{indent + "  "}{SerializeProperties(indent + "  ", bag.Properties)}\n");
            }
            s.Append($"{indent}>\n");
            return s.ToString();
        }

        /// <summary>
        /// Writes the type, the escaped last part of FullName and a space, then the `{` block,
        /// whose closing brace returns to this object's indent.
        /// </summary>
        private string SerializeDatabaseObject(string indent, DatabaseObject value)
        {
            var s = new StringBuilder();
            s.Append($"{indent}{value.ObjectType.Type} {value.FullName.Last().ToEscapedString()} ");
            s.Append(SerializeProperties(indent, value.Properties));
            return s.ToString();
        }

        /// <summary>
        /// Writes the object as an ordinary bag with two added string entries that
        /// ConsumePropertyBag recognizes. The indexer overwrites any existing properties that use
        /// those keys.
        /// </summary>
        private string SerializeInlineDatabaseObject(string indent, string key, DatabaseObject value)
        {
            // note: this creates an ambiguity.  If e.g. the "name" property happens to be called "objectType", we will
            // incorrectly deserialize this as a database object.
            var map = value.Properties.ToDictionary(x => x.Key, x => x.Value);
            map["name"] = value.FullName.Last().ToEscapedString().AsProperty();
            map["objectType"] = value.ObjectType.Type.AsProperty();

            return SerializePropertyBag(indent, key, new PropertyDictionary(map));
        }

        private string SerializePropertyBag(string indent, string key, IPropertyDictionary value)
        {
            return indent + key + " = " + SerializeProperties(indent, value);
        }

        /// <summary>
        /// Entries go at indent plus two spaces and the closing `}` at indent. The opening brace
        /// has no indent of its own because callers place it after `key = ` or after an object
        /// header. Each case uses the writer whose output the matching Consume method reads.
        /// </summary>
        private string SerializeProperties(string indent, IPropertyDictionary value)
        {
            var s = new StringBuilder();
            s.Append("{\n");
            var fieldIndent = indent + "  ";
            foreach (var (propName, prop) in value)
            {
                switch (prop)
                {
                    case StringProperty s1:
                        s.Append(SerializeStringProperty(fieldIndent, propName.Name, s1.String));
                        break;
                    case DatabaseObjectProperty s1:
                        s.Append(SerializeInlineDatabaseObject(fieldIndent, propName.Name, s1.DatabaseObject));
                        break;
                    case DatabaseObjectListProperty s1:
                        s.Append(SerializeDatabaseObjectList(fieldIndent, propName.Name, s1.Objects));
                        break;
                    case Model.Properties.PropertyBag s1:
                        s.Append(SerializePropertyBag(fieldIndent, propName.Name, s1.Properties));
                        break;
                    // An empty PropertyArray matches this first case, because All is true on an
                    // empty sequence, and it reads back as an empty PropertyArray. Mixed arrays
                    // and arrays of other kinds match neither case and reach the exception.
                    case PropertyArray p when p.Array.All(x => x is StringProperty):
                        s.Append(SerializeStringArrayProperty(fieldIndent, propName.Name, p.Array.Cast<StringProperty>().ToList()));
                        break;
                    case PropertyArray p when p.Array.All(x => x is Model.Properties.PropertyBag):
                        s.Append(SerializeBagArrayProperty(fieldIndent, propName.Name, p.Array.Cast<Model.Properties.PropertyBag>().ToList()));
                        break;
                    default:
                        throw RgcAssertions.UnhandledException(SensitiveString.From($"Property '{propName}' is not a supported type."));
                }
            }
            s.Append($"{indent}}}\n");
            return s.ToString();
        }

        /// <summary>
        /// Writes each object at zero indent followed by a blank line, which is the sequence
        /// GetObjectsFromFile loops over.
        /// </summary>
        protected override FileContents ObjectsToFile(DatabaseObjectList orderedObjects)
        {
            var sb = new StringBuilder();
            foreach (var obj in orderedObjects)
            {
                sb.Append($"{SerializeDatabaseObject("", obj)}\n");
            }

            return new FileContents(sb.ToString());
        }

        /// <summary>
        /// Reads bare objects until the text ends and skips whitespace after each one, so the loop
        /// sees end of input after the last object. Empty contents give an empty list.
        /// </summary>
        protected override IDatabaseObjectList GetObjectsFromFile(FileContents rgmFileContents)
        {
            var objects = new List<DatabaseObject>();

            var consumer = new StringConsumer(rgmFileContents.Contents);

            while (!consumer.Eof())
            {
                objects.Add(ConsumeDatabaseObject(consumer));
                consumer.SkipOverWhitespace();
            }

            return new DatabaseObjectList(objects);
        }

    }

    /// <summary>
    /// A forward-only cursor over one string: _offset is the index of the next unread character,
    /// every Consume and Expect method advances it, and nothing in the class moves it back.
    /// </summary>
    class StringConsumer
    {
        private string original;
        private int _offset;

        public StringConsumer(string originalString)
        {
            this.original = originalString;
        }

        /// <summary>
        /// This has no end-of-input check, so reading past the end throws the string indexer's
        /// IndexOutOfRangeException rather than the assertion that ConsumeChar raises.
        /// </summary>
        public char PeekChar()
        {
            return original[_offset];
        }

        /// <summary>
        /// Returns fewer than count characters near the end instead of failing, so comparisons with
        /// a marker simply come out false on short input.
        /// </summary>
        public string PeekChars(int count)
        {
            return original.Substring(_offset, Math.Min(count, original.Length - _offset));
        }

        /// <summary>
        /// The character is consumed before the comparison, so on failure the reported position is
        /// one past the offending character and the excerpt starts after it.
        /// </summary>
        public void ExpectChar(char expected)
        {
            var c = ConsumeChar();
            var msg = "near " + original.Substring(_offset, Math.Min(5, original.Length - _offset));

            RgcAssertions.FailIf(c != expected, SensitiveString.KnownSafe($"expected {expected} but got {c} at position {_offset} {msg}"));
        }

        /// <summary>
        /// Accepts \r\n or \n; a lone \r fails inside ExpectChars when the next character is not
        /// \n.
        /// </summary>
        public void ExpectNewline()
        {
            if (PeekChar() == '\r')
            {
                ExpectChars("\r\n");
            }
            else
            {
                ExpectChar('\n');
            }
        }

        public void ExpectChars(string chars)
        {
            foreach (var c in chars)
            {
                ExpectChar(c);
            }
        }

        /// <summary>
        /// Of the reading methods, only this one checks for end of input itself, and it raises an
        /// assertion exception there.
        /// </summary>
        public char ConsumeChar()
        {
            if (_offset >= original.Length )
            {
                throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Unexpected end of file"));
            }
            var ret = original[_offset];
            _offset += 1;
            return ret;
        }

        /// <summary>
        /// Searches from the current offset and moves the offset forward by the match length. A
        /// failed match raises the assertion with a five-character excerpt of the remaining text.
        /// </summary>
        public string ConsumeRegex(Regex regex)
        {
            var match = regex.Match(original, _offset);

            var msg = "near " + original.Substring(_offset, Math.Min(5, original.Length - _offset));
            RgcAssertions.FailIf(!match.Success, SensitiveString.KnownSafe($"Expected regex {regex} to match at position {_offset}({msg}), but failed"));
            _offset += match.Length;
            return match.Value;
        }

        /// <summary>
        /// Property names and object types are runs of word characters and hyphens, at least one
        /// character long.
        /// </summary>
        public string ConsumePropertyName()
        {
            var propertyNameRegex = new Regex(@"[\w-]+");
            return ConsumeRegex(propertyNameRegex);
        }

        /// <summary>
        /// Both alternatives capture into the group named part. A quoted part may contain dots and
        /// whitespace, which the unquoted form excludes, so "a.b""c" in quotes is a single part.
        /// </summary>
        private static readonly string NamePart = @"
    (?: # wrap the entire name part regex in a noncapturing group to make sure that the | has the scope we expect

        # An object name part can be either:
        # 1. a string of characters with no quotes or dots or whitespace
        (?<part>[^"".\s]+)

        # or
        |

        # 2. a series of characters surrounded with quote marks...
        ""(?<part>

            # ... where quote marks are escaped by being doubled
            # (note that this C# string also doubles the quotes, so we end up with four here)
            (?:[^""]|"""")*

        )""
    )";

        /// <summary>
        /// Matches dotted names such as dbo."my table", and IgnorePatternWhitespace lets the layout
        /// and # comments in NamePart stay in the pattern. The whole matched text, quotes and dots
        /// included, is returned.
        /// </summary>
        private static readonly Regex NameRegex = new Regex($@"
        # matches a name part ...
        {NamePart}

        # ...followed by zero or more dots and name parts
        (?:\.{NamePart})*
        ", RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        public string ConsumeObjectName()
        {
            return ConsumeRegex(NameRegex);
        }

        /// <summary>
        /// At least one character is required, so callers route an immediate line break to their
        /// empty-value branches instead, and the line break itself is not consumed.
        /// </summary>
        public string ConsumeToEndOfLine()
        {
            var rest = new Regex(@"[^\r\n]+");
            return ConsumeRegex(rest);
        }

        private static bool IsNewline(char c)
        {
            return c == '\n' || c == '\r';
        }

        /// <summary>
        /// With includeNewlines false, this stops at \r or \n but still skips spaces and tabs;
        /// ConsumeStringArray relies on this to keep one element per line.
        /// </summary>
        public void SkipOverWhitespace(bool includeNewlines = true)
        {
            while (!Eof() && char.IsWhiteSpace(PeekChar()) && (includeNewlines || !IsNewline(PeekChar())))
            {
                _offset += 1;
            }
        }

        public bool Eof()
        {
            return _offset >= original.Length;
        }
    }
}
