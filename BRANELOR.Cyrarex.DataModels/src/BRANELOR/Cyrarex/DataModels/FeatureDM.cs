using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using System.Collections.ObjectModel;

namespace BRANELOR.Cyrarex.DataModels
{
    // Class contains the data model for the features lister. Each Feature or Feature Category is covered by an instance of this class
    public class FeatureDM
    {
        private FeatureBase _feature;
        private FeatureType _type;
        private string _description;
        private ReadOnlyCollection<FeatureDM> _subFeatures;
        private ReadOnlyCollection<string> _menuNames;


        /// <summary>
        /// A feature definition gives menu names. A category gives sub features, built recursively.
        /// For any other FeatureBase, all properties stay null and Type keeps its default value,
        /// Category.
        /// </summary>
        public FeatureDM(FeatureBase feature)
        {
            _feature = feature;
            FeatureDefinition definition = _feature as FeatureDefinition;

            if (definition != null)
            {
                // This file describes one Cyrarex feature
                MenuNames = new ReadOnlyCollection<string>(definition.MenuDefinitionNames);
                Description = definition.Name;
                Type = FeatureType.Feature;
            }
            else
            {
                FeatureCategory category = _feature as FeatureCategory;
                if (category != null)
                {
                    // This file describes one Cyrarex feature folder
                    SubFeatures = new ReadOnlyCollection<FeatureDM>(category.FeatureItem.Select(e => new FeatureDM((FeatureBase)e.Item)).ToList());
                    Description = category.Name;
                    Type = FeatureType.Category;
                }
            }
        }

        // The type of this feature, either a feature item or feature folder
        public FeatureType Type
        {
            get { return _type; }
            private set { _type = value; }
        }

        // The description of this item taken directly from the Cyrarex feature file
        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        // Access to sub features in the case of a feature framework item
        public ReadOnlyCollection<FeatureDM> SubFeatures
        {
            get { return _subFeatures; }
            private set { _subFeatures = value; }
        }

        // Any menu names associated with this feature
        public ReadOnlyCollection<string> MenuNames
        {
            get { return _menuNames; }
            private set { _menuNames = value; }
        }

        //Whether the feature can be execute with the specified GUI file
        public bool CanExecute(MenuDocumentSectionDM MenuDocSectionModel)
        {
            // Categories are never checked against the menus.
            if (Type == FeatureType.Category)
            {
                return true;
            }

            // The read lock is held while the menu set is built, so the storage content cannot
            // change during the aggregation.
            using (MenuDocSectionModel.Storage.WaitToReadLock()) 
            {
                // Collects the names of all defined menus, plus the menus associated with each
                // locked menu.
                var menusDefined = MenuDocSectionModel.Storage.Content.Aggregate(new HashSet<string>(), (collection, item) =>
                {
                    collection.Add(item.MenuDefinition.Name);
                    if (item.Locked)
                    {
                        foreach (string lockedMenu in MenuDocSectionModel.Storage.GetAssociatedMenuNames(item.MenuDefinition.Name))
                        {
                            collection.Add(lockedMenu);
                        }
                    }
                    return collection;
                });

                // missingMenu is null when every menu name of the feature is among the defined
                // menus.
                string missingMenu = MenuNames.Except(menusDefined).FirstOrDefault();
                return (missingMenu == null);
            }
        }


        // An enum containing the possible item types this class can represent
        public enum FeatureType
        {
            Category,
            Feature
        }

    }
}
