/*
 * Data-only asset listing item configs along with a description and minID and maxID values; its
 * two methods have empty bodies.
 */
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/Item/ItemTable")]
    public class ConfigItemTable : ScriptableObject
    {

        public string Descript;
        public int minID;
        public int maxID;

        public Item.Config[] items;
        private void OnDisable()
        {
        }

        private void DataFormatCheck()
        {
        }



    }
}
