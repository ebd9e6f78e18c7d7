/*
 * Declares four text operations and an internal interface that exposes each one as two overloads,
 * the second of which also takes a matchCase flag.
 */
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate;


namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
    public enum AbbreviateModes
    {
        Abbreviate,
        Unabbreviate,
        Remove,
        /// <summary>
        /// The matching interface method is spelled RemoveAbbreviationOnly, singular.
        /// </summary>
        RemoveAbbreviationsOnly
    }

    internal interface IAbbreviator
    {
        string Abbreviate(string text);
        string Abbreviate(string text, bool matchCase);

        string Unabbreviate(string text);
        string Unabbreviate(string text, bool matchCase);

        string Remove(string text);
        string Remove(string text, bool matchCase);

        string RemoveAbbreviationOnly(string text);
        string RemoveAbbreviationOnly(string text, bool matchCase);
    }
}
