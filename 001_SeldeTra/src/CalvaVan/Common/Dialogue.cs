// ReSharper disable CheckNamespace, InconsistentNaming, UnusedParameter.Local

using GalnoRex.Content;
using UnityEngine;

namespace Common.Content
{
    /// <summary>
    /// Wraps a DialogueVO with an optional tag; the one-argument constructor leaves Tag null.
    /// </summary>
    public sealed class Dialogue
    {
        private readonly DialogueVO _vo;
        public readonly string Tag;

        public Dialogue(DialogueVO dialogueVO, string tag)
        {
            _vo = dialogueVO;
            Tag = tag;
        }

        public Dialogue(DialogueVO dialogueVO)
        {
            _vo = dialogueVO;
        }

        public uint CharacterId => _vo.characterId;
        public string Text => _vo.message;

        /// <summary>
        /// Compares character id, tag and text by value, and a null argument throws. This is an
        /// overload, not an override of object.Equals, so default-equality collections ignore it.
        /// </summary>
        public bool Equals(Dialogue d)
        {
            return (d.CharacterId == CharacterId && d.Tag == Tag && d.Text == Text);
        }
    }
}
