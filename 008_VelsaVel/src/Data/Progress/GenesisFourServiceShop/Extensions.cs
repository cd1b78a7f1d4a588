/*
 * Maps the two status enums to the short labels shown to users, using an empty string where a
 * value gets no label. Each switch lists its enum's members by name, and any other value, such as
 * an undefined integer cast to the enum, throws through ExhaustiveMatch.Failed.
 */
using System;

namespace VelsaVel.Data.Progress.GenesisFourServiceShop
{
    public static class Extensions
    {
        public static string GetDisplayText(this SSWOStatus value)
            => value switch
            {
                SSWOStatus.None => "",
                SSWOStatus.Closed => "Closed",
                SSWOStatus.Open => "Open",
                SSWOStatus.Invalid => "(Invalid status)",
                _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value),
            };

        /// <summary>
        /// NotOpen and OpenOther both give an empty label, so only the four remaining substatuses
        /// show any text.
        /// </summary>
        public static string GetDisplayText(this SSOpenWOSubstatus value)
            => value switch
            {
                SSOpenWOSubstatus.NotOpen => "",
                SSOpenWOSubstatus.OpenOther => "",
                SSOpenWOSubstatus.InProgress => "In Progress",
                SSOpenWOSubstatus.NotStarted => "Not Started",
                SSOpenWOSubstatus.PartsOnly => "Parts Only",
                SSOpenWOSubstatus.OnHold => "On Hold",
                _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value),
            };
    }
}
