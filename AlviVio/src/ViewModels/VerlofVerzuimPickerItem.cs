/*
 * Picker entries for leave and absence types, one per enum member, with the GeenType entry renamed
 * and moved to the top; GetItemIndex finds an entry by its enum value.
 */
using System.Collections.Generic;
using AlviVio.Models;

namespace AlviVio.ViewModels
{
    public class VerlofVerzuimPickerItem
    {
        public string Name { get; set; }
        public VerlofVerzuimTypeEnum TypeID { get; set; }

        /// <summary>
        /// Enum.GetNames lists names in order of their underlying values, and each name is parsed
        /// back to set TypeID.
        /// </summary>
        public static List<VerlofVerzuimPickerItem> CreateTypes()
        {
            var buffer = new List<VerlofVerzuimPickerItem>();


            foreach (var name in VerlofVerzuimTypeEnum.GetNames(typeof(VerlofVerzuimTypeEnum)))
                buffer.Add(new VerlofVerzuimPickerItem() { Name = name, TypeID = (VerlofVerzuimTypeEnum)VerlofVerzuimTypeEnum.Parse(typeof(VerlofVerzuimTypeEnum), name) });

            // The enum must have a member named GeenType; otherwise indx is -1 and the indexer
            // below throws.
            int indx = buffer.FindIndex(type => {
                return (type.Name.Equals("GeenType"));
            });

            // Renames that entry, then moves it to index 0, keeping the order of the others.
            buffer[indx].Name = "Geen type geselecteerd";
            VerlofVerzuimPickerItem saveItem = buffer[indx];
            buffer.Remove(saveItem);
            buffer.Insert(0, saveItem);

            return buffer;
        }

        /// <summary>
        /// Returns -1 when no item has that value.
        /// </summary>
        public static int GetItemIndex (List<VerlofVerzuimPickerItem> list, VerlofVerzuimTypeEnum type)
        {
            return list.FindIndex(item => {
                return (item.TypeID == type);
            });
        }
    };

}
