/*
 * Turns employments into picker entries for one date. CreatePickerList keeps only those in service
 * on that date and makes one item each, holding the employment ID and the job title of its income
 * period on that date. GetItemIndex finds an entry again by that ID.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;
using AlviVio.Mobile.Web;

namespace AlviVio.ViewModels
{
    public class DienstverbandPickerItem
    {
        public string Functie { get; set; }
        public int fkDienstverbandID { get; set; }

        /// <summary>
        /// Functie is read from the period returned for that date; it stays null when dv has no
        /// income periods.
        /// </summary>
        public DienstverbandPickerItem(DienstverbandModel dv, DateTime date)
        {
            var inkper = dv.GetInkomstenperiode(date);
            fkDienstverbandID = dv.ID;
            Functie = inkper?.Functie;
        }

        /// <summary>
        /// Returns the position of the item whose ID equals type, or -1 if none does; type must be
        /// a boxed int, since the unboxing cast throws for any other type.
        /// </summary>
        public static int GetItemIndex(List<DienstverbandPickerItem> list, object type)
        {
            return list.FindIndex(a => {
                return (a.fkDienstverbandID == (int)type);
            });
        }

        public static List<DienstverbandPickerItem> CreatePickerList(List<DienstverbandModel> dienstverbanden, DateTime date)
        {
            var items = new List<DienstverbandPickerItem>();

            // Items keep the order of the input list.
            dienstverbanden.FindAll(dv => dv.inDienstOnDate(date)).ForEach(dv => {
                items.Add(new DienstverbandPickerItem(dv, date));
            });

            return items;
        }
    }
}
