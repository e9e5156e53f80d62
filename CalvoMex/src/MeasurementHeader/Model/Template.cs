using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvoMex.Data;

namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Represents a template of measurement header.
    /// </summary>
    public class Template
    {
        /// <summary>
        /// Filename of the template.
        /// </summary>
        public const string FILENAME_TEMPLATE = "HeaderTemplate.txt";

        /// <summary>
        /// Path to the template. Must match <see cref="FILENAME_TEMPLATE"/>.
        /// </summary>
        public static readonly string FILEPATH_TEMPLATE = Path.Combine(Settings.CalvoMexFullPath, "HeaderTemplate.txt");

        /// <summary>
        /// The list of choice-of-string.
        /// </summary>
        public IReadOnlyList<ChoiceOfStringFieldDefinition> ChoiceOfStringDefinition { get; }

        /// <summary>
        /// The list of strings.
        /// </summary>
        public IReadOnlyList<StringFieldDefinition> StringDefinition { get; }

        /// <summary>
        /// The list of date/time strings.
        /// </summary>
        public IReadOnlyList<DateTimeFieldDefinition> DateTimeDefinition { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Template"/> class.
        /// </summary>
        /// <param name="choiceOfStringDefinitions">The list of choice-of-string.</param>
        /// <param name="stringDefinition">The list of strings.</param>
        /// <param name="dateTimeDefinition">The list of date/time strings.</param>
        private Template(
            IReadOnlyList<ChoiceOfStringFieldDefinition> choiceOfStringDefinitions,
            IReadOnlyList<StringFieldDefinition> stringDefinition,
            IReadOnlyList<DateTimeFieldDefinition> dateTimeDefinition)
        {
            ChoiceOfStringDefinition = choiceOfStringDefinitions ?? throw new ArgumentNullException(nameof(choiceOfStringDefinitions));
            StringDefinition = stringDefinition ?? throw new ArgumentNullException(nameof(stringDefinition));
            DateTimeDefinition = dateTimeDefinition ?? throw new ArgumentNullException(nameof(dateTimeDefinition));
        }

        /// <summary>
        /// Get the template at <see cref="FILEPATH_TEMPLATE"/>, or null if it does not exist.
        /// </summary>
        /// <returns>The template at <see cref="FILEPATH_TEMPLATE"/> or null.</returns>
        public static Template Get()
        {
            // The file is closed after reading. A missing file yields Stream.Null, which reads no
            // lines and so gives null.
            using (var templateStream = Open())
            {
                return ReadFromStream(templateStream);
            }
        }

        /// <summary>
        /// Open the template at <see cref="FILEPATH_TEMPLATE"/>, or return <see cref="Stream.Null"/> if it does not exist.
        /// </summary>
        /// <returns>The template stream at <see cref="FILEPATH_TEMPLATE"/> or <see cref="Stream.Null"/>.</returns>
        public static Stream Open()
        {
            if (!File.Exists(FILEPATH_TEMPLATE))
            {
                return Stream.Null;
            }
            // The caller owns and must dispose the returned stream.
            return File.OpenRead(FILEPATH_TEMPLATE);
        }

        /// <summary>
        /// Reads the specified file as a <see cref="Template"/>. Each line must represent a field.
        /// </summary>
        /// <param name="fileStream">The template stream to read.</param>
        /// <returns>
        /// the file's content as a <see cref="Template"/>.
        /// </returns>
        public static Template ReadFromStream(Stream fileStream)
        {
            var sr = new StreamReader(fileStream);
            var listString = new List<string>();
            // Counts field lines only, so comment and blank lines do not use up an index.
            int i = 0;
            var line = sr.ReadLine();
            while (line != null)
            {
                listString.Add(line);

                line = sr.ReadLine();
            }
            var listDateTime = new List<DateTimeFieldDefinition>();
            var listStringDefinition = new List<StringFieldDefinition>();
            var listChoiceOfString = new List<ChoiceOfStringFieldDefinition>();
            // An empty file returns null rather than an empty template.
            if (listString.Count <= 0)
            {
                return null;
            }
            foreach (string l in listString)
            {
                // Everything after the first "//" is a comment. A line that is blank before it is
                // skipped without an index.
                var lArray = new List<string>(l.Split(new[] { "//" }, StringSplitOptions.None));
                if (!string.IsNullOrWhiteSpace(lArray[0]))
                {
                    // Each field line has the form "Label: value". A line with no colon throws
                    // FormatException. The label is not trimmed.
                    var lLabelField = new List<string>(lArray[0].Split(new[] { ':' }, 2));
                    if (lLabelField.Count() <= 1)
                    {
                        throw new FormatException();
                    }
                    lLabelField[1] = lLabelField[1].Trim();

                    // An empty value declares a free-text field, for example "Operator:".
                    if (string.IsNullOrWhiteSpace(lLabelField[1]))
                    {
                        var header = new FieldHeader(i, lLabelField[0]);
                        var field = new StringFieldDefinition(header);
                        listStringDefinition.Add(field);
                        i++;
                    }
                    else if (lLabelField[1].Contains("%D"))
                    {
                        lLabelField[1] = lLabelField[1].Trim().Trim('}');
                        lLabelField[1] = Trim(lLabelField[1], "%D{");

                        var header = new FieldHeader(i, lLabelField[0]);
                        var field = new DateTimeFieldDefinition(header, lLabelField[1]);
                        listDateTime.Add(field);
                        i++;
                    }
                    else
                    {
                        // Any other value is a comma-separated list of choices. For example, A, B,
                        // "X, Y" gives A, B and X, Y. Pieces inside an open quote are held back
                        // until the closing quote.
                        var lChoices = new List<string>(lLabelField[1].Split(','));
                        var lChoice = new List<string>();
                        int startIndexOfChoice = 0;
                        bool addingChoices = true;
                        for (int j = 0; j < lChoices.Count(); j++)
                        {
                            lChoices[j] = lChoices[j].Trim();
                            if (lChoices[j].StartsWith("\""))
                            {
                                startIndexOfChoice = j;
                                addingChoices = false;
                            }
                            if (addingChoices)
                            {
                                lChoice.Add(lChoices[j]);
                            }
                            if (lChoices[j].EndsWith("\""))
                            {
                                if (startIndexOfChoice != j)
                                {
                                    lChoice.Add((string.Join(", ", new string[] { lChoices[startIndexOfChoice], lChoices[j] })).Trim('"'));
                                    addingChoices = true;
                                }
                                else
                                {
                                    lChoice.Add(lChoices[j].Trim('"'));
                                    addingChoices = true;
                                }
                            }
                        }

                        // One index sequence is shared by all three kinds, so the index keeps
                        // template line order across kinds.
                        var header = new FieldHeader(i, lLabelField[0]);
                        var field = new ChoiceOfStringFieldDefinition(header, lChoice);
                        listChoiceOfString.Add(field);
                        i++;
                    }
                }
            }
            return new Template(listChoiceOfString, listStringDefinition, listDateTime);
        }

        /// <summary>
        /// Reusable method. Trims a certain string until it is no longer present at the start of the string to trim.
        /// </summary>
        /// <param name="toBeTrimmed">The string to trim.</param>
        /// <param name="trimString">The string to trim from toBeTrimmed</param>
        /// <returns>The string without the leading occurrences of trimString.</returns>
        public static string Trim(string toBeTrimmed, string trimString)
        {
            // Null input is returned unchanged.
            if (toBeTrimmed == null || trimString == null) return toBeTrimmed;
            // Repeats while the prefix remains. For example, Trim("%D{%D{x", "%D{") gives "x".
            while (toBeTrimmed.StartsWith(trimString))
            {
                toBeTrimmed = toBeTrimmed.Substring(trimString.Length);
            }
            return toBeTrimmed;
        }
    }
}
