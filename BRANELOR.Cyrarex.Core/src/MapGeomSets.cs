namespace BRANELOR.Cyrarex.Core
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// <para>A class that represents a "map" between geom sets menus and keywords in .sim file, 
    /// the map is used in Run generation/import. </para>
    /// 
    /// <para>The class is a recreate or pseudo representation of a .xsd </para>
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
    public partial class MapGeomSets : MapItemBase
    {
        #region fields
        /// <summary>
        /// All menu items in a set of menus and keywords.
        /// </summary>
        private MenuItem[] menuItemField;

        /// <summary>
        /// All keyword items in a set of menus and keywords. 
        /// </summary>
        private KeywordItem[] keywordItemField;
        #endregion fields

        #region XML of all menu

        /// <summary>
        /// Gets all menu items in a set of menus and keywords.
        /// </summary>
        [XmlElement("MenuItem")]
        public MenuItem[] MenuItem
        {
            get
            {
                return this.menuItemField;
            }

            set
            {
                this.menuItemField = value;
            }
        }

        /// <summary>
        /// Gets the menu item for flex°name.
        /// </summary>
        public MenuItem MenuFlexSetName
        {
            get
            {
                return this.MenuItem[0];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°BendingStiffness.
        /// </summary>
        public MenuItem MenuFlexBendingStiffness
        {
            get
            {
                return this.MenuItem[1];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°EIyy.
        /// </summary>
        public MenuItem MenuFlexEIyy
        {
            get
            {
                return this.MenuItem[2];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°EIzz.
        /// </summary>
        public MenuItem MenuFlexEIzz
        {
            get
            {
                return this.MenuItem[3];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°GJ.
        /// </summary>
        public MenuItem MenuFlexGJ
        {
            get
            {
                return this.MenuItem[4];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°EA.
        /// </summary>
        public MenuItem MenuFlexEA
        {
            get
            {
                return this.MenuItem[5];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°m.
        /// </summary>
        public MenuItem MenuFlexm
        {
            get
            {
                return this.MenuItem[6];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°p.
        /// </summary>
        public MenuItem MenuFlexp
        {
            get
            {
                return this.MenuItem[7];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Di.
        /// </summary>
        public MenuItem MenuFlexDi
        {
            get
            {
                return this.MenuItem[8];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Dd.
        /// </summary>
        public MenuItem MenuFlexDd
        {
            get
            {
                return this.MenuItem[9];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Db.
        /// </summary>
        public MenuItem MenuFlexDb
        {
            get
            {
                return this.MenuItem[10];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Do.
        /// </summary>
        public MenuItem MenuFlexDo
        {
            get
            {
                return this.MenuItem[11];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Dc.
        /// </summary>
        public MenuItem MenuFlexDc
        {
            get
            {
                return this.MenuItem[12];
            }
        }

        /// <summary>
        /// Gets the menu item for flex°Buoyancy.
        /// </summary>
        public MenuItem MenuFlexBuoyancy
        {
            get
            {
                return this.MenuItem[13];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°name.
        /// </summary>
        public MenuItem MenuRigidElasticSetName
        {
            get
            {
                return this.MenuItem[14];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°E.
        /// </summary>
        public MenuItem MenuRigidElasticE
        {
            get
            {
                return this.MenuItem[15];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°G.
        /// </summary>
        public MenuItem MenuRigidElasticG
        {
            get
            {
                return this.MenuItem[16];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Do.
        /// </summary>
        public MenuItem MenuRigidElasticDo
        {
            get
            {
                return this.MenuItem[17];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Di.
        /// </summary>
        public MenuItem MenuRigidElasticDi
        {
            get
            {
                return this.MenuItem[18];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°rho.
        /// </summary>
        public MenuItem MenuRigidElasticrho
        {
            get
            {
                return this.MenuItem[19];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°A.
        /// </summary>
        public MenuItem MenuRigidElasticA
        {
            get
            {
                return this.MenuItem[20];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°I.
        /// </summary>
        public MenuItem MenuRigidElasticI
        {
            get
            {
                return this.MenuItem[21];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°J.
        /// </summary>
        public MenuItem MenuRigidElasticJ
        {
            get
            {
                return this.MenuItem[22];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Dd.
        /// </summary>
        public MenuItem MenuRigidElasticDd
        {
            get
            {
                return this.MenuItem[23];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Db.
        /// </summary>
        public MenuItem MenuRigidElasticDb
        {
            get
            {
                return this.MenuItem[24];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Dc.
        /// </summary>
        public MenuItem MenuRigidElasticDc
        {
            get
            {
                return this.MenuItem[25];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidElastic°Buoyancy.
        /// </summary>
        public MenuItem MenuRigidElasticBuoyancy
        {
            get
            {
                return this.MenuItem[26];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°name.
        /// </summary>
        public MenuItem MenuRigidPlasticSetName
        {
            get
            {
                return this.MenuItem[27];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°hardening.
        /// </summary>
        public MenuItem MenuRigidPlasticHardening
        {
            get
            {
                return this.MenuItem[28];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°E.
        /// </summary>
        public MenuItem MenuRigidPlasticE
        {
            get
            {
                return this.MenuItem[29];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°G.
        /// </summary>
        public MenuItem MenuRigidPlasticG
        {
            get
            {
                return this.MenuItem[30];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Do.
        /// </summary>
        public MenuItem MenuRigidPlasticDo
        {
            get
            {
                return this.MenuItem[31];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Di.
        /// </summary>
        public MenuItem MenuRigidPlasticDi
        {
            get
            {
                return this.MenuItem[32];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°rho.
        /// </summary>
        public MenuItem MenuRigidPlasticrho
        {
            get
            {
                return this.MenuItem[33];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°A.
        /// </summary>
        public MenuItem MenuRigidPlasticA
        {
            get
            {
                return this.MenuItem[34];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°I.
        /// </summary>
        public MenuItem MenuRigidPlasticI
        {
            get
            {
                return this.MenuItem[35];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°J.
        /// </summary>
        public MenuItem MenuRigidPlasticJ
        {
            get
            {
                return this.MenuItem[36];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Dd.
        /// </summary>
        public MenuItem MenuRigidPlasticDd
        {
            get
            {
                return this.MenuItem[37];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Db.
        /// </summary>
        public MenuItem MenuRigidPlasticDb
        {
            get
            {
                return this.MenuItem[38];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Dc.
        /// </summary>
        public MenuItem MenuRigidPlasticDc
        {
            get
            {
                return this.MenuItem[39];
            }
        }

        /// <summary>
        /// Gets the menu item for rigidPlastic°Buoyancy.
        /// </summary>
        public MenuItem MenuRigidPlasticBuoyancy
        {
            get
            {
                return this.MenuItem[40];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°name.
        /// </summary>
        public MenuItem MenuMooringSetName
        {
            get
            {
                return this.MenuItem[41];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°EA.
        /// </summary>
        public MenuItem MenuMooringEA
        {
            get
            {
                return this.MenuItem[42];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°m.
        /// </summary>
        public MenuItem MenuMooringM
        {
            get
            {
                return this.MenuItem[43];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°Do.
        /// </summary>
        public MenuItem MenuMooringDo
        {
            get
            {
                return this.MenuItem[44];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°Dd.
        /// </summary>
        public MenuItem MenuMooringDd
        {
            get
            {
                return this.MenuItem[45];
            }
        }

        /// <summary>
        /// Gets the menu item for mooring°Db.
        /// </summary>
        public MenuItem MenuMooringDb
        {
            get
            {
                return this.MenuItem[46];
            }
        }
        #endregion XML of all menu

        #region XMl of all keywords

        /// <summary>
        /// Gets all keyword items in a set of menus and keywords.
        /// </summary>
        [XmlElement("KeywordItem")]
        public KeywordItem[] KeywordItem
        {
            get
            {
                return this.keywordItemField;
            }

            set
            {
                this.keywordItemField = value;
            }
        }

        /// <summary>
        /// Gets the keyword item for flexSetName.
        /// </summary>
        public KeywordItem KeywordFlexSetName
        {
            get
            {
                return this.KeywordItem[0];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexBuoyOption.
        /// </summary>
        public KeywordItem KeywordFlexBuoyOption
        {
            get
            {
                return this.KeywordItem[1];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEIyyCurve.
        /// </summary>
        public KeywordItem KeywordFlexEIyyCurve
        {
            get
            {
                return this.KeywordItem[2];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEIzzCurve.
        /// </summary>
        public KeywordItem KeywordFlexEIzzCurve
        {
            get
            {
                return this.KeywordItem[3];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexGJCurve.
        /// </summary>
        public KeywordItem KeywordFlexGJCurve
        {
            get
            {
                return this.KeywordItem[4];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEACurve.
        /// </summary>
        public KeywordItem KeywordFlexEACurve
        {
            get
            {
                return this.KeywordItem[5];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEICurve.
        /// </summary>
        public KeywordItem KeywordFlexEICurve
        {
            get
            {
                return this.KeywordItem[6];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEIHystCurve.
        /// </summary>
        public KeywordItem KeywordFlexEIHystCurve
        {
            get
            {
                return this.KeywordItem[7];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEIyy.
        /// </summary>
        public KeywordItem KeywordFlexEIyy
        {
            get
            {
                return this.KeywordItem[8];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEIzz.
        /// </summary>
        public KeywordItem KeywordFlexEIzz
        {
            get
            {
                return this.KeywordItem[9];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexGJ.
        /// </summary>
        public KeywordItem KeywordFlexGJ
        {
            get
            {
                return this.KeywordItem[10];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexEA.
        /// </summary>
        public KeywordItem KeywordFlexEA
        {
            get
            {
                return this.KeywordItem[11];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexm.
        /// </summary>
        public KeywordItem KeywordFlexm
        {
            get
            {
                return this.KeywordItem[12];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexp.
        /// </summary>
        public KeywordItem KeywordFlexp
        {
            get
            {
                return this.KeywordItem[13];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexDi.
        /// </summary>
        public KeywordItem KeywordFlexDi
        {
            get
            {
                return this.KeywordItem[14];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexDd.
        /// </summary>
        public KeywordItem KeywordFlexDd
        {
            get
            {
                return this.KeywordItem[15];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexDb.
        /// </summary>
        public KeywordItem KeywordFlexDb
        {
            get
            {
                return this.KeywordItem[16];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexDo.
        /// </summary>
        public KeywordItem KeywordFlexDo
        {
            get
            {
                return this.KeywordItem[17];
            }
        }

        /// <summary>
        /// Gets the keyword item for flexDc.
        /// </summary>
        public KeywordItem KeywordFlexDc
        {
            get
            {
                return this.KeywordItem[18];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticSetName.
        /// </summary>
        public KeywordItem KeywordRigidElasticSetName
        {
            get
            {
                return this.KeywordItem[19];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticBuoyOption.
        /// </summary>
        public KeywordItem KeywordRigidElasticBuoyOption
        {
            get
            {
                return this.KeywordItem[20];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticECurve.
        /// </summary>
        public KeywordItem KeywordRigidElasticECurve
        {
            get
            {
                return this.KeywordItem[21];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticE.
        /// </summary>
        public KeywordItem KeywordRigidElasticE
        {
            get
            {
                return this.KeywordItem[22];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticG.
        /// </summary>
        public KeywordItem KeywordRigidElasticG
        {
            get
            {
                return this.KeywordItem[23];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticDo.
        /// </summary>
        public KeywordItem KeywordRigidElasticDo
        {
            get
            {
                return this.KeywordItem[24];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticDi.
        /// </summary>
        public KeywordItem KeywordRigidElasticDi
        {
            get
            {
                return this.KeywordItem[25];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticrho.
        /// </summary>
        public KeywordItem KeywordRigidElasticrho
        {
            get
            {
                return this.KeywordItem[26];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticA.
        /// </summary>
        public KeywordItem KeywordRigidElasticA
        {
            get
            {
                return this.KeywordItem[27];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticI.
        /// </summary>
        public KeywordItem KeywordRigidElasticI
        {
            get
            {
                return this.KeywordItem[28];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticJ.
        /// </summary>
        public KeywordItem KeywordRigidElasticJ
        {
            get
            {
                return this.KeywordItem[29];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticDd.
        /// </summary>
        public KeywordItem KeywordRigidElasticDd
        {
            get
            {
                return this.KeywordItem[30];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticDb.
        /// </summary>
        public KeywordItem KeywordRigidElasticDb
        {
            get
            {
                return this.KeywordItem[31];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidElasticDc.
        /// </summary>
        public KeywordItem KeywordRigidElasticDc
        {
            get
            {
                return this.KeywordItem[32];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticSetName.
        /// </summary>
        public KeywordItem KeywordRigidPlasticSetName
        {
            get
            {
                return this.KeywordItem[33];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticBuoyOption.
        /// </summary>
        public KeywordItem KeywordRigidPlasticBuoyOption
        {
            get
            {
                return this.KeywordItem[34];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticHardeningName.
        /// </summary>
        public KeywordItem KeywordRigidPlasticHardeningName
        {
            get
            {
                return this.KeywordItem[35];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticE.
        /// </summary>
        public KeywordItem KeywordRigidPlasticE
        {
            get
            {
                return this.KeywordItem[36];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticG.
        /// </summary>
        public KeywordItem KeywordRigidPlasticG
        {
            get
            {
                return this.KeywordItem[37];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticDo.
        /// </summary>
        public KeywordItem KeywordRigidPlasticDo
        {
            get
            {
                return this.KeywordItem[38];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticDi.
        /// </summary>
        public KeywordItem KeywordRigidPlasticDi
        {
            get
            {
                return this.KeywordItem[39];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticrho.
        /// </summary>
        public KeywordItem KeywordRigidPlasticrho
        {
            get
            {
                return this.KeywordItem[40];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticA.
        /// </summary>
        public KeywordItem KeywordRigidPlasticA
        {
            get
            {
                return this.KeywordItem[41];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticI.
        /// </summary>
        public KeywordItem KeywordRigidPlasticI
        {
            get
            {
                return this.KeywordItem[42];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticJ.
        /// </summary>
        public KeywordItem KeywordRigidPlasticJ
        {
            get
            {
                return this.KeywordItem[43];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticDd.
        /// </summary>
        public KeywordItem KeywordRigidPlasticDd
        {
            get
            {
                return this.KeywordItem[44];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticDb.
        /// </summary>
        public KeywordItem KeywordRigidPlasticDb
        {
            get
            {
                return this.KeywordItem[45];
            }
        }

        /// <summary>
        /// Gets the keyword item for rigidPlasticDc.
        /// </summary>
        public KeywordItem KeywordRigidPlasticDc
        {
            get
            {
                return this.KeywordItem[46];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringSetName.
        /// </summary>
        public KeywordItem KeywordMooringSetName
        {
            get
            {
                return this.KeywordItem[47];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringEACurve.
        /// </summary>
        public KeywordItem KeywordMooringEACurve
        {
            get
            {
                return this.KeywordItem[48];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringEA.
        /// </summary>
        public KeywordItem KeywordMooringEA
        {
            get
            {
                return this.KeywordItem[49];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringm.
        /// </summary>
        public KeywordItem KeywordMooringM
        {
            get
            {
                return this.KeywordItem[50];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringDo.
        /// </summary>
        public KeywordItem KeywordMooringDo
        {
            get
            {
                return this.KeywordItem[51];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringDd.
        /// </summary>
        public KeywordItem KeywordMooringDd
        {
            get
            {
                return this.KeywordItem[52];
            }
        }

        /// <summary>
        /// Gets the keyword item for mooringDb.
        /// </summary>
        public KeywordItem KeywordMooringDb
        {
            get
            {
                return this.KeywordItem[53];
            }
        }
        #endregion XML of all keyowrds

        #region main methods

        /// <summary>
        /// Validates all data i.e. menu ranges or dependecies in all menu entries in this class.
        /// </summary>
        /// <param name="GenerationRuleNumber">the rule number we are retrieving/persisting. </param>
        /// <param name="GenerationRuleName">combination of concatenated file and section name. </param>
        /// <param name="UsedMenus">a dictionary of all menus already visited</param>
        /// <param name="UsedKeywords">a dictionary of all keywords already visited</param>
        /// <param name="Messages">all validatimessages upto this point</param>
        /// <returns>true if everything passes validation</returns>
        internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages)
        {
            // return early
            if (this.MenuItem == null)
            {
                return true;
            }

            bool IsValid = true;

            // need to validate all menu entries (MenuItems)
            foreach (MenuItem ThisMenuItemActualValue in this.MenuItem)
            {
                // the message is in MenuItem class ...
                IsValid &= ThisMenuItemActualValue.Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, Messages);
            }

            return IsValid;
        }

        /// <summary>
        /// Checks if this MapDefinition contains a MapItem with a reference to the menu item supplied
        /// </summary>
        /// <param name="ThisMenuItem">Menu item with a MenuID reference</param>
        /// <returns>true if this map holds a reference to the menu that will be generated first,
        /// else false</returns>
        protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
        {
            // return early
            if (this.MenuItem == null)
            {
                return false;
            }

            // check in all menu items.
            foreach (MenuItem ThisMenuItemActualValue in this.MenuItem)
            {
                if (ThisMenuItemActualValue.Equals(ThisMenuItem))
                {
                    // return early
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if any of the map items holds a reference to the input keyword
        /// that we are validating.
        /// </summary>
        /// <param name="ThisKeywordItem">Keyword item with a KeywordID reference</param>
        /// <returns>true if this map holds a reference to any of its the keywords, else false</returns>
        protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            // return early
            if (this.KeywordItem == null)
            {
                return false;
            }

            // check in all keyword items.
            foreach (KeywordItem ThisKeywordItemActualValue in this.KeywordItem)
            {
                if (ThisKeywordItemActualValue.Equals(ThisKeywordItem))
                {
                    // return early
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Used to check if we map to a menu item
        /// </summary>
        /// <param name="ThisMenuItem">Menu item with a MenuID reference</param>
        /// <returns>true if this map holds a reference to any of its the menus, else false</returns>
        internal override bool MapsMenuItem(MenuItem ThisMenuItem)
        {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        /// <summary>
        /// Checks if this MapDefinition contains a MapItem with a reference to the keyword item supplied
        /// </summary>
        /// <param name="ThisKeywordItem">Keyword item with a Keyword reference</param>
        /// <returns>true if this map holds a reference to the keyword that will be generated first,
        /// else false</returns>
        internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem)
        {
            return this.MakesReferenceTo(ThisKeywordItem);
        }

        /// <summary>
        /// Checks if this MapDefinition contains a MapItem with a reference to the menu supplied
        /// </summary>
        /// <param name="MenuId">MenuId used in this generation sequence</param>
        /// <returns>true if this map holds a reference to the menu that will be generated first,
        /// else false</returns>
        internal override bool MapsMenu(byte MenuId)
        {
            // return early
            if (this.MenuItem == null)
            {
                return false;
            }

            // check in all menu items.
            foreach (MenuItem ThisMenuItemActualValue in this.MenuItem)
            {
                if (ThisMenuItemActualValue.MenuId == MenuId)
                {
                    // return early
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if this MapDefinition contains a MapItem with a reference to the keyword supplied
        /// </summary>
        /// <param name="KeywordId">KeywordId</param>
        /// <returns>true if this map holds a reference to the keyword that will be generated first,
        /// else false</returns>
        internal override bool MapsKeyword(byte KeywordId)
        {
            // return early
            if (this.KeywordItem == null)
            {
                return false;
            }

            // check in all keyword items.
            foreach (KeywordItem ThisKeywordItemActualValue in this.KeywordItem)
            {
                if (ThisKeywordItemActualValue.KeywordId == KeywordId)
                {
                    // return early
                    return true;
                }
            }

            return false;
        }
        #endregion main methods

        #region generate/import

        /// <summary>
        /// Run the generation sequence, generate syntax from menu according to this map and syntax
        /// definition.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added to the LineStorage</param>
        internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            // end early
            if ((this.KeywordItem == null) || (this.KeywordItem[0].KeywordId != KeywordId) || (this.KeywordItem[1].KeywordId != KeywordId))
            {
                return;
            }

            // so called secondary results in keyword syntax.
            List<KeywordSyntaxBase> SecondaryKeywordReults = new List<KeywordSyntaxBase>();

            // which Geom set do we have
            GeometricSetsType GeomSetLoc = GeometricSetsType.None;

            // first kind
            if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordFlexSetName.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.FlexibleFirstType;
            }
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordFlexEIyy.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.FlexibleSecondType;
            }

            // second kind
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordRigidElasticSetName.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.RigidElasticFirstType;
            }
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordRigidElasticE.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.RigidElasticSecondType;
            }

            // third kind
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordRigidPlasticSetName.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.RigidPlasticFirstType;
            }
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordRigidPlasticE.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.RigidPlasticSecondType;
            }

            // the fourth and final kind
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordMooringSetName.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.MooringFirstType;
            }
            else if (LineStorage.LineSyntax.FindSyntaxEntry(this.KeywordMooringEA.Item, SecondaryKeywordReults))
            {
                GeomSetLoc = GeometricSetsType.MooringSecondType;
            }

            if ((GeomSetLoc == GeometricSetsType.FlexibleFirstType) || (GeomSetLoc == GeometricSetsType.FlexibleSecondType))
            {
                BendingStiffnessOption BndStiffLoc = BendingStiffnessOption.BendingStiffnessNone;

                string StffnsType = GeomSetLoc == GeometricSetsType.FlexibleFirstType ?
                    GenContext.GetUsedName(this.MenuFlexBendingStiffness) :
                    GenContext.GetGivenName(this.MenuFlexBendingStiffness);

                if (StffnsType.Equals("Nonlinear"))
                {
                    BndStiffLoc = BendingStiffnessOption.BendingStiffnessNonLinear;
                }
                else if (StffnsType.Equals("Constant"))
                {
                    BndStiffLoc = BendingStiffnessOption.BendingStiffnessLinear;
                }
                else if (StffnsType.Equals("Hysteresis"))
                {
                    BndStiffLoc = BendingStiffnessOption.BendingStiffnessHysteresis;
                }

                if (GeomSetLoc == GeometricSetsType.FlexibleFirstType)
                {
                    this.RunGenerateFlexibleFirst(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething, BndStiffLoc);
                }
                else
                {
                    this.RunGenerateFlexibleSecond(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething, BndStiffLoc);
                }
            }
            else if (GeomSetLoc == GeometricSetsType.RigidElasticFirstType)
            {
                this.RunGenerateRigidElasticFirst(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
            else if (GeomSetLoc == GeometricSetsType.RigidElasticSecondType)
            {
                this.RunGenerateRigidElasticSecond(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
            else if (GeomSetLoc == GeometricSetsType.RigidPlasticFirstType)
            {
                this.RunGenerateRigidPlasticFirst(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
            else if (GeomSetLoc == GeometricSetsType.RigidPlasticSecondType)
            {
                this.RunGenerateRigidPlasticSecond(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
            else if (GeomSetLoc == GeometricSetsType.MooringFirstType)
            {
                this.RunGenerateMooredFirst(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
            else if (GeomSetLoc == GeometricSetsType.MooringSecondType)
            {
                this.RunGenerateMooredSecond(GenContext, LineStorage, Keyword, KeywordId, ref AddedSomething);
            }
        }

        /// <summary>
        /// Run generate a flexible type set.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        /// <param name="StiffnessOption">a bending stiffness option</param>
        private void RunGenerateFlexibleFirst(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething, BendingStiffnessOption StiffnessOption)
        {
            string flexName = GenContext.GetGivenName(this.MenuFlexSetName);

            // return early, nothing fruitful here.
            if (string.IsNullOrEmpty(flexName))
            {
                return;
            }

            // read menu entries from previous menus.
            string flexEIyy = GenContext.GetUsedName(this.MenuFlexEIyy);
            string flexEIzz = GenContext.GetUsedName(this.MenuFlexEIzz);
            string flexGJ = GenContext.GetUsedName(this.MenuFlexGJ);
            string flexEA = GenContext.GetUsedName(this.MenuFlexEA);

            string hasBuoyancy = GenContext.GetGivenName(this.MenuFlexBuoyancy);

            double dummy;

            // curve2d used or not
            bool flexGJ2D = !Cyrarex.Util.BRANELORDoubleParser.TryParse(flexGJ, out dummy);
            bool flexEA2D = !Cyrarex.Util.BRANELORDoubleParser.TryParse(flexEA, out dummy);

            // main keywords.
            LineStorage.SetEntryValue(this.KeywordFlexSetName.Item, flexName);

            if (!string.IsNullOrEmpty(hasBuoyancy) && hasBuoyancy.Equals("Yes"))
            {
                LineStorage.SetEntryValue(this.KeywordFlexBuoyOption.Item, hasBuoyancy);
            }

            // on depedancy EIyy
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessLinear) && !string.IsNullOrEmpty(flexEIyy))
            {
                flexEIyy = GenContext.GetGivenName(this.MenuFlexEIyy);
                LineStorage.SetEntryValue(this.KeywordFlexEIyyCurve.Item, flexEIyy);
            }

            // on depedancy EIzz
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessLinear) && !string.IsNullOrEmpty(flexEIzz))
            {
                flexEIzz = GenContext.GetGivenName(this.MenuFlexEIzz);
                LineStorage.SetEntryValue(this.KeywordFlexEIzzCurve.Item, flexEIzz);
            }

            // on dependancy GJ
            if (flexGJ2D && !string.IsNullOrEmpty(flexGJ))
            {
                flexGJ = GenContext.GetGivenName(this.MenuFlexGJ);
                LineStorage.SetEntryValue(this.KeywordFlexGJCurve.Item, flexGJ);
            }

            // on dependancy EA
            if (flexEA2D && !string.IsNullOrEmpty(flexEA))
            {
                flexEA = GenContext.GetGivenName(this.MenuFlexEA);
                LineStorage.SetEntryValue(this.KeywordFlexEACurve.Item, flexEA);
            }

            // on depedancy EIyy, nonlinear bending stiffness
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessNonLinear) && !string.IsNullOrEmpty(flexEIyy))
            {
                flexEIyy = GenContext.GetGivenName(this.MenuFlexEIyy);
                LineStorage.SetEntryValue(this.KeywordFlexEICurve.Item, flexEIyy);
            }

            // on depedancy EIyy, hysteresis bending stiffness 
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessHysteresis) && !string.IsNullOrEmpty(flexEIyy))
            {
                flexEIyy = GenContext.GetGivenName(this.MenuFlexEIyy);
                LineStorage.SetEntryValue(this.KeywordFlexEIHystCurve.Item, flexEIyy);
            }

            // some were added
            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a flexible type set - scalar values not curves!
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        /// <param name="StiffnessOption">a bending stiffness option</param>
        private void RunGenerateFlexibleSecond(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething, BendingStiffnessOption StiffnessOption)
        {
            // menu boolean
            bool flexEIyyBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexEIyy));

            // menu boolean
            bool flexEIzzBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexEIzz));

            // menu boolean
            bool flexGJBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexGJ));

            // menu boolean
            bool flexEABool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexEA));

            // menu boolean
            bool flexmBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexm));

            // menu boolean
            bool flexpBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexp));

            // menu boolean
            bool flexDiBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexDi));

            // menu boolean
            bool flexDdBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexDd));

            // menu boolean
            bool flexDbBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexDb));

            // menu boolean
            bool flexDoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexDo));

            // menu boolean
            bool flexDcBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuFlexDc));

            // menu values
            string flexEIyy = flexEIyyBool ? GenContext.GetGivenName(this.MenuFlexEIyy) : null;
            string flexEIzz = flexEIzzBool ? GenContext.GetGivenName(this.MenuFlexEIzz) : null;
            string flexGJ = flexGJBool ? GenContext.GetGivenName(this.MenuFlexGJ) : null;
            string flexEA = flexEABool ? GenContext.GetGivenName(this.MenuFlexEA) : null;
            string flexm = flexmBool ? GenContext.GetGivenName(this.MenuFlexm) : null;
            string flexp = flexpBool ? GenContext.GetGivenName(this.MenuFlexp) : null;
            string flexDi = flexDiBool ? GenContext.GetGivenName(this.MenuFlexDi) : null;
            string flexDd = flexDdBool ? GenContext.GetGivenName(this.MenuFlexDd) : null;
            string flexDb = flexDbBool ? GenContext.GetGivenName(this.MenuFlexDb) : null;
            string flexDo = flexDoBool ? GenContext.GetGivenName(this.MenuFlexDo) : null;
            string flexDc = flexDcBool ? GenContext.GetGivenName(this.MenuFlexDc) : null;

            // test something - return early
            if (!flexEIyyBool &&
                !flexEIzzBool &&
                !flexGJBool &&
                !flexEABool &&
                !flexmBool &&
                !flexpBool &&
                !flexDiBool &&
                !flexDdBool &&
                !flexDbBool &&
                !flexDoBool &&
                !flexDcBool)
            {
                return;
            }

            // on depedancy EIyy
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessNone) && !string.IsNullOrEmpty(flexEIyy))
            {
                LineStorage.SetEntryValue(this.KeywordFlexEIyy.Item, flexEIyy);
            }

            // on depedancy EIzz
            if ((StiffnessOption == BendingStiffnessOption.BendingStiffnessNone) && !string.IsNullOrEmpty(flexEIzz))
            {
                LineStorage.SetEntryValue(this.KeywordFlexEIzz.Item, flexEIzz);
            }

            // on dependancy GJ
            if (!string.IsNullOrEmpty(flexGJ))
            {
                LineStorage.SetEntryValue(this.KeywordFlexGJ.Item, flexGJ);
            }

            // on dependancy EA
            if (!string.IsNullOrEmpty(flexEA))
            {
                LineStorage.SetEntryValue(this.KeywordFlexEA.Item, flexEA);
            }

            // on depedancy m
            if (!string.IsNullOrEmpty(flexm))
            {
                LineStorage.SetEntryValue(this.KeywordFlexm.Item, flexm);
            }

            // on depedancy p
            if (!string.IsNullOrEmpty(flexp))
            {
                LineStorage.SetEntryValue(this.KeywordFlexp.Item, flexp);
            }

            // on depedancy Di
            if (!string.IsNullOrEmpty(flexDi))
            {
                LineStorage.SetEntryValue(this.KeywordFlexDi.Item, flexDi);
            }

            // on depedancy Dd
            if (!string.IsNullOrEmpty(flexDd))
            {
                LineStorage.SetEntryValue(this.KeywordFlexDd.Item, flexDd);
            }

            // on depedancy Db
            if (!string.IsNullOrEmpty(flexDb))
            {
                LineStorage.SetEntryValue(this.KeywordFlexDb.Item, flexDb);
            }

            // on depedancy Do
            if (!string.IsNullOrEmpty(flexDo))
            {
                LineStorage.SetEntryValue(this.KeywordFlexDo.Item, flexDo);
            }

            // on depedancy Dc
            if (!string.IsNullOrEmpty(flexDc))
            {
                LineStorage.SetEntryValue(this.KeywordFlexDc.Item, flexDc);
            }

            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid elastic type set.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateRigidElasticFirst(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            string rigidName = GenContext.GetGivenName(this.MenuRigidElasticSetName);

            // return early, nothing fruitful here.
            if (string.IsNullOrEmpty(rigidName))
            {
                return;
            }

            // read menu entries
            string rigidElasticE = GenContext.GetUsedName(this.MenuRigidElasticE);

            string hasBuoyancy = GenContext.GetGivenName(this.MenuRigidElasticBuoyancy);

            double dummy;

            // curve2d used or not
            bool rigidElasticE2D = !Cyrarex.Util.BRANELORDoubleParser.TryParse(rigidElasticE, out dummy);

            LineStorage.SetEntryValue(this.KeywordRigidElasticSetName.Item, rigidName);

            if (!string.IsNullOrEmpty(hasBuoyancy) && hasBuoyancy.Equals("Yes"))
            {
                // only if there is any buoyancy
                LineStorage.SetEntryValue(this.KeywordRigidElasticBuoyOption.Item, hasBuoyancy);
            }

            if (rigidElasticE2D)
            {
                rigidElasticE = GenContext.GetGivenName(this.MenuRigidElasticE);
                LineStorage.SetEntryValue(this.KeywordRigidElasticECurve.Item, rigidElasticE);
            }

            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid elastic type set. Scalar and not curves.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateRigidElasticSecond(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            // menu boolean
            bool rigidElasticEBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticE));

            // menu boolean
            bool rigidElasticGBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticG));

            // menu boolean
            bool rigidElasticDoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticDo));

            // menu boolean
            bool rigidElasticDiBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticDi));

            // menu boolean
            bool rigidElasticrhoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticrho));

            // menu boolean
            bool rigidElasticABool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticA));

            // menu boolean
            bool rigidElasticIBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticI));

            // menu boolean
            bool rigidElasticJBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticJ));

            // menu boolean
            bool rigidElasticDdBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticDd));

            // menu boolean
            bool rigidElasticDbBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticDb));

            // menu boolean
            bool rigidElasticDcBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidElasticDc));

            // menu values
            string rigidElasticE = rigidElasticEBool ? GenContext.GetGivenName(this.MenuRigidElasticE) : null;
            string rigidElasticG = rigidElasticGBool ? GenContext.GetGivenName(this.MenuRigidElasticG) : null;
            string rigidElasticDo = rigidElasticDoBool ? GenContext.GetGivenName(this.MenuRigidElasticDo) : null;
            string rigidElasticDi = rigidElasticDiBool ? GenContext.GetGivenName(this.MenuRigidElasticDi) : null;
            string rigidElasticrho = rigidElasticrhoBool ? GenContext.GetGivenName(this.MenuRigidElasticrho) : null;
            string rigidElasticA = rigidElasticABool ? GenContext.GetGivenName(this.MenuRigidElasticA) : null;
            string rigidElasticI = rigidElasticIBool ? GenContext.GetGivenName(this.MenuRigidElasticI) : null;
            string rigidElasticJ = rigidElasticJBool ? GenContext.GetGivenName(this.MenuRigidElasticJ) : null;
            string rigidElasticDd = rigidElasticDdBool ? GenContext.GetGivenName(this.MenuRigidElasticDd) : null;
            string rigidElasticDb = rigidElasticDbBool ? GenContext.GetGivenName(this.MenuRigidElasticDb) : null;
            string rigidElasticDc = rigidElasticDcBool ? GenContext.GetGivenName(this.MenuRigidElasticDc) : null;

            // test something - return early
            if (!rigidElasticEBool &&
                !rigidElasticGBool &&
                !rigidElasticDoBool &&
                 !rigidElasticDiBool &&
                 !rigidElasticrhoBool &&
                  !rigidElasticABool &&
                   !rigidElasticIBool &&
                   !rigidElasticJBool &&
                   !rigidElasticDdBool &&
                   !rigidElasticDbBool &&
                   !rigidElasticDcBool)
            {
                return;
            }

            // on depedancy E
            if (!string.IsNullOrEmpty(rigidElasticE))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticE.Item, rigidElasticE);
            }

            // on dependancy G
            if (!string.IsNullOrEmpty(rigidElasticG))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticG.Item, rigidElasticG);
            }

            // on depedancy Do 
            if (!string.IsNullOrEmpty(rigidElasticDo))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDo.Item, rigidElasticDo);
            }

            // on depedancy Di 
            if (!string.IsNullOrEmpty(rigidElasticDi))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDi.Item, rigidElasticDi);
            }

            // on depedancy rho
            if (!string.IsNullOrEmpty(rigidElasticrho))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticrho.Item, rigidElasticrho);
            }

            // on depedancy A
            if (!string.IsNullOrEmpty(rigidElasticA))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticA.Item, rigidElasticA);
            }

            // on depedancy I
            if (!string.IsNullOrEmpty(rigidElasticI))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticI.Item, rigidElasticI);
            }

            // on depedancy J
            if (!string.IsNullOrEmpty(rigidElasticJ))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticJ.Item, rigidElasticJ);
            }

            // on depedancy Dd
            if (!string.IsNullOrEmpty(rigidElasticDd))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDd.Item, rigidElasticDd);
            }

            // done above!
            if (!string.IsNullOrEmpty(rigidElasticDd))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDd.Item, rigidElasticDd);
            }

            // on depedancy Db
            if (!string.IsNullOrEmpty(rigidElasticDb))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDb.Item, rigidElasticDb);
            }

            // on depedancy Dc
            if (!string.IsNullOrEmpty(rigidElasticDc))
            {
                LineStorage.SetEntryValue(this.KeywordRigidElasticDc.Item, rigidElasticDc);
            }

            // some were added
            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid plastic type set.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateRigidPlasticFirst(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            string rigidName = GenContext.GetGivenName(this.MenuRigidPlasticSetName);

            // return early, nothing fruitful here.
            if (string.IsNullOrEmpty(rigidName))
            {
                return;
            }

            string hasBuoyancy = GenContext.GetGivenName(this.MenuRigidPlasticBuoyancy);

            string rigidPlasticHardening = GenContext.GetGivenName(this.MenuRigidPlasticHardening);

            LineStorage.SetEntryValue(this.KeywordRigidPlasticSetName.Item, rigidName);

            if (!string.IsNullOrEmpty(hasBuoyancy) && hasBuoyancy.Equals("Yes"))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticBuoyOption.Item, hasBuoyancy);
            }

            LineStorage.SetEntryValue(this.KeywordRigidPlasticHardeningName.Item, rigidPlasticHardening);

            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid plastic type set. Scalars not curves!
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateRigidPlasticSecond(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            // menu boolean
            bool rigidPlasticEBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticE));

            // menu boolean
            bool rigidPlasticGBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticG));

            // menu boolean
            bool rigidPlasticDoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticDo));

            // menu boolean
            bool rigidPlasticDiBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticDi));

            // menu boolean
            bool rigidPlasticrhoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticrho));

            // menu boolean
            bool rigidPlasticABool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticA));

            // menu boolean
            bool rigidPlasticIBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticI));

            // menu boolean
            bool rigidPlasticJBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticJ));

            // menu boolean
            bool rigidPlasticDdBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticDd));

            // menu boolean
            bool rigidPlasticDbBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticDb));

            // menu boolean
            bool rigidPlasticDcBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuRigidPlasticDc));

            // menu values
            string rigidPlasticE = rigidPlasticEBool ? GenContext.GetGivenName(this.MenuRigidPlasticE) : null;
            string rigidePlasticG = rigidPlasticGBool ? GenContext.GetGivenName(this.MenuRigidPlasticG) : null;
            string rigidePlasticDo = rigidPlasticDoBool ? GenContext.GetGivenName(this.MenuRigidPlasticDo) : null;
            string rigidePlasticDi = rigidPlasticDiBool ? GenContext.GetGivenName(this.MenuRigidPlasticDi) : null;
            string rigidePlasticrho = rigidPlasticrhoBool ? GenContext.GetGivenName(this.MenuRigidPlasticrho) : null;
            string rigidePlasticA = rigidPlasticABool ? GenContext.GetGivenName(this.MenuRigidPlasticA) : null;
            string rigidePlasticI = rigidPlasticIBool ? GenContext.GetGivenName(this.MenuRigidPlasticI) : null;
            string rigidePlasticJ = rigidPlasticJBool ? GenContext.GetGivenName(this.MenuRigidPlasticJ) : null;
            string rigidePlasticDd = rigidPlasticDdBool ? GenContext.GetGivenName(this.MenuRigidPlasticDd) : null;
            string rigidePlasticDb = rigidPlasticDbBool ? GenContext.GetGivenName(this.MenuRigidPlasticDb) : null;
            string rigidePlasticDc = rigidPlasticDcBool ? GenContext.GetGivenName(this.MenuRigidPlasticDc) : null;

            // test something - return early
            if (!rigidPlasticEBool &&
                !rigidPlasticGBool &&
                !rigidPlasticDoBool &&
                 !rigidPlasticDiBool &&
                 !rigidPlasticrhoBool &&
                  !rigidPlasticABool &&
                   !rigidPlasticIBool &&
                   !rigidPlasticJBool &&
                   !rigidPlasticDdBool &&
                   !rigidPlasticDbBool &&
                   !rigidPlasticDcBool)
            {
                return;
            }

            // on depedancy E
            if (!string.IsNullOrEmpty(rigidPlasticE))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticE.Item, rigidPlasticE);
            }

            // on depedancy G
            if (!string.IsNullOrEmpty(rigidePlasticG))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticG.Item, rigidePlasticG);
            }

            // on depedancy Do 
            if (!string.IsNullOrEmpty(rigidePlasticDo))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDo.Item, rigidePlasticDo);
            }

            // on depedancy Di 
            if (!string.IsNullOrEmpty(rigidePlasticDi))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDi.Item, rigidePlasticDi);
            }

            // on depedancy rho
            if (!string.IsNullOrEmpty(rigidePlasticrho))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticrho.Item, rigidePlasticrho);
            }

            // on depedancy A
            if (!string.IsNullOrEmpty(rigidePlasticA))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticA.Item, rigidePlasticA);
            }

            // on depedancy I
            if (!string.IsNullOrEmpty(rigidePlasticI))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticI.Item, rigidePlasticI);
            }

            // on depedancy J
            if (!string.IsNullOrEmpty(rigidePlasticJ))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticJ.Item, rigidePlasticJ);
            }

            // on depedancy Dd
            if (!string.IsNullOrEmpty(rigidePlasticDd))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDd.Item, rigidePlasticDd);
            }

            // done above!
            if (!string.IsNullOrEmpty(rigidePlasticDd))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDd.Item, rigidePlasticDd);
            }

            // on depedancy Db
            if (!string.IsNullOrEmpty(rigidePlasticDb))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDb.Item, rigidePlasticDb);
            }

            // on depedancy Dc
            if (!string.IsNullOrEmpty(rigidePlasticDc))
            {
                LineStorage.SetEntryValue(this.KeywordRigidPlasticDc.Item, rigidePlasticDc);
            }

            // some were added
            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid mooring type set.
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateMooredFirst(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            string rigidName = GenContext.GetGivenName(this.MenuMooringSetName);

            string mooringEA = GenContext.GetUsedName(this.MenuMooringEA);

            double dummy;

            // curve2d used or not
            bool mooringEA2D = !Cyrarex.Util.BRANELORDoubleParser.TryParse(mooringEA, out dummy);

            // return early, nothing fruitful here.
            if (string.IsNullOrEmpty(rigidName))
            {
                return;
            }

            LineStorage.SetEntryValue(this.KeywordMooringSetName.Item, rigidName);

            // add EA if curve2d
            if (mooringEA2D && !string.IsNullOrEmpty(mooringEA))
            {
                mooringEA = GenContext.GetGivenName(this.MenuMooringEA);
                LineStorage.SetEntryValue(this.KeywordMooringEACurve.Item, mooringEA);
            }

            AddedSomething = true;
        }

        /// <summary>
        /// Run generate a rigid mooring type set. Scalar not curve!
        /// </summary>
        /// <param name="GenContext">processing context</param>
        /// <param name="LineStorage">data structure for one kewyword line</param>
        /// <param name="Keyword">Should be the top keyword we're geneerating for - not used though.</param>
        /// <param name="KeywordId">the keywordId for syntax that is generated.</param>
        /// <param name="AddedSomething">true if something was added/modified in the LineStorage</param>
        private void RunGenerateMooredSecond(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            // menu boolean
            bool mooringEABool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuMooringEA));

            // menu boolean
            bool mooringMBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuMooringM));

            // menu boolean
            bool mooringDoBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuMooringDo));

            // menu boolean
            bool mooringDdBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuMooringDd));

            // menu boolean
            bool mooringDbBool = !string.IsNullOrWhiteSpace(GenContext.GetUsedName(this.MenuMooringDb));

            // menu values
            string mooringEA = mooringEABool ? GenContext.GetGivenName(this.MenuMooringEA) : null;
            string mooringM = mooringMBool ? GenContext.GetGivenName(this.MenuMooringM) : null;
            string mooringDo = mooringDoBool ? GenContext.GetGivenName(this.MenuMooringDo) : null;
            string mooringDd = mooringDdBool ? GenContext.GetGivenName(this.MenuMooringDd) : null;
            string mooringDb = mooringDbBool ? GenContext.GetGivenName(this.MenuMooringDb) : null;

            // test something - return early
            if (!mooringEABool &&
                !mooringMBool &&
                !mooringDoBool &&
                 !mooringDdBool &&
                 !mooringDbBool)
            {
                return;
            }

            // on depedancy EA
            if (!string.IsNullOrEmpty(mooringEA))
            {
                LineStorage.SetEntryValue(this.KeywordMooringEA.Item, mooringEA);
            }

            // on dependancy M
            if (!string.IsNullOrEmpty(mooringM))
            {
                LineStorage.SetEntryValue(this.KeywordMooringM.Item, mooringM);
            }

            // on depedancy Do 
            if (!string.IsNullOrEmpty(mooringDo))
            {
                LineStorage.SetEntryValue(this.KeywordMooringDo.Item, mooringDo);
            }

            // on depedancy Dd 
            if (!string.IsNullOrEmpty(mooringDd))
            {
                LineStorage.SetEntryValue(this.KeywordMooringDd.Item, mooringDd);
            }

            // on depedancy Db
            if (!string.IsNullOrEmpty(mooringDb))
            {
                LineStorage.SetEntryValue(this.KeywordMooringDb.Item, mooringDb);
            }

            // some were added
            AddedSomething = true;
        }

        /// <summary>
        /// Loads all model data i.e. menu definitions in this map and appends them to 
        /// the provided storage object
        /// </summary>
        /// <param name="ImpContext">process context</param>
        /// <param name="GuiFileSection">file section</param>
        internal override void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            bool HasFlexSyntax = !string.IsNullOrEmpty(ImpContext.GetKeywordValue(this.KeywordFlexSetName));

            bool HasRigidElasticSyntax = !string.IsNullOrEmpty(ImpContext.GetKeywordValue(this.KeywordRigidElasticSetName));

            bool HasRigidPlasticSyntax = !string.IsNullOrEmpty(ImpContext.GetKeywordValue(this.KeywordRigidPlasticSetName));

            bool HasMooringSyntax = !string.IsNullOrEmpty(ImpContext.GetKeywordValue(this.KeywordMooringSetName));

            if (HasFlexSyntax)
            {
                this.RunImportFlexible(ImpContext, GuiFileSection);
            }

            if (HasRigidElasticSyntax)
            {
                this.RunImportRigidElastic(ImpContext, GuiFileSection);
            }

            if (HasRigidPlasticSyntax)
            {
                this.RunImportRigidPlastic(ImpContext, GuiFileSection);
            }

            if (HasMooringSyntax)
            {
                this.RunImportMooring(ImpContext, GuiFileSection);
            }
        }

        /// <summary>
        /// Loads all model data i.e. menu definitions in this map and appends them to 
        /// the provided storage object for a specific flexible geometric set (only one type).
        /// </summary>      
        /// <param name="ImpContext">A context holding the keyword store and input deck (used in SimMenuPlugins)
        /// (see NestedKeywordMenu.FindKeyword) </param>
        /// <param name="GuiFileSection">The object we're adding our menu items to</param>
        private void RunImportFlexible(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            bool KeywordHit = false;

            string flexGeomSetName = ImpContext.ReadKeywordValue(this.KeywordFlexSetName, ref KeywordHit);

            string flexBuo = ImpContext.ReadKeywordValue(this.KeywordFlexBuoyOption, ref KeywordHit);

            string flexEIyyCurve = ImpContext.ReadKeywordValue(this.KeywordFlexEIyyCurve, ref KeywordHit);

            string flexEIzzCurve = ImpContext.ReadKeywordValue(this.KeywordFlexEIzzCurve, ref KeywordHit);

            string flexGJCurve = ImpContext.ReadKeywordValue(this.KeywordFlexGJCurve, ref KeywordHit);

            string flexEACurve = ImpContext.ReadKeywordValue(this.KeywordFlexEACurve, ref KeywordHit);

            string flexEICurve = ImpContext.ReadKeywordValue(this.KeywordFlexEICurve, ref KeywordHit);

            string flexEIHystCurve = ImpContext.ReadKeywordValue(this.KeywordFlexEIHystCurve, ref KeywordHit);

            string flexEIyy = ImpContext.ReadKeywordValue(this.KeywordFlexEIyy, ref KeywordHit);

            string flexEIzz = ImpContext.ReadKeywordValue(this.KeywordFlexEIzz, ref KeywordHit);

            string flexGJ = ImpContext.ReadKeywordValue(this.KeywordFlexGJ, ref KeywordHit);

            string flexEA = ImpContext.ReadKeywordValue(this.KeywordFlexEA, ref KeywordHit);

            string flexm = ImpContext.ReadKeywordValue(this.KeywordFlexm, ref KeywordHit);

            string flexp = ImpContext.ReadKeywordValue(this.KeywordFlexp, ref KeywordHit);

            string flexDi = ImpContext.ReadKeywordValue(this.KeywordFlexDi, ref KeywordHit);

            string flexDd = ImpContext.ReadKeywordValue(this.KeywordFlexDd, ref KeywordHit);

            string flexDb = ImpContext.ReadKeywordValue(this.KeywordFlexDb, ref KeywordHit);

            string flexDo = ImpContext.ReadKeywordValue(this.KeywordFlexDo, ref KeywordHit);

            string flexDc = ImpContext.ReadKeywordValue(this.KeywordFlexDc, ref KeywordHit);

            // main menu
            ImpContext.SetMenuValue(this.MenuFlexSetName, flexGeomSetName, KeywordHit);

            if (!string.IsNullOrEmpty(flexBuo))
            {
                ImpContext.SetMenuValue(this.MenuFlexBuoyancy, flexBuo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexEIHystCurve))
            {
                ImpContext.SetMenuValue(this.MenuFlexBendingStiffness, "Hysteresis", KeywordHit);
                ImpContext.SetMenuValue(this.MenuFlexEIyy, flexEIHystCurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(flexEICurve))
            {
                ImpContext.SetMenuValue(this.MenuFlexBendingStiffness, "Nonlinear", KeywordHit);
                ImpContext.SetMenuValue(this.MenuFlexEIyy, flexEICurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(flexEIyyCurve) || !string.IsNullOrEmpty(flexEIzzCurve))
            {
                ImpContext.SetMenuValue(this.MenuFlexBendingStiffness, "Constant", KeywordHit);

                // 0 or 1
                if (!string.IsNullOrEmpty(flexEIyyCurve))
                {
                    ImpContext.SetMenuValue(this.MenuFlexEIyy, flexEIyyCurve, KeywordHit);
                }

                if (!string.IsNullOrEmpty(flexEIzzCurve))
                {
                    ImpContext.SetMenuValue(this.MenuFlexEIzz, flexEIzzCurve, KeywordHit);
                }
            }
            else
            {
                ImpContext.SetMenuValue(this.MenuFlexBendingStiffness, "Rigid", KeywordHit);

                if (!string.IsNullOrEmpty(flexEIyy))
                {
                    ImpContext.SetMenuValue(this.MenuFlexEIyy, flexEIyy, KeywordHit);
                }

                if (!string.IsNullOrEmpty(flexEIzz))
                {
                    ImpContext.SetMenuValue(this.MenuFlexEIzz, flexEIzz, KeywordHit);
                }
            }

            if (!string.IsNullOrEmpty(flexGJCurve))
            {
                ImpContext.SetMenuValue(this.MenuFlexGJ, flexGJCurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(flexGJ))
            {
                ImpContext.SetMenuValue(this.MenuFlexGJ, flexGJ, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexEACurve))
            {
                ImpContext.SetMenuValue(this.MenuFlexEA, flexEACurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(flexEA))
            {
                ImpContext.SetMenuValue(this.MenuFlexEA, flexEA, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexm))
            {
                ImpContext.SetMenuValue(this.MenuFlexm, flexm, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexp))
            {
                ImpContext.SetMenuValue(this.MenuFlexp, flexp, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexDi))
            {
                ImpContext.SetMenuValue(this.MenuFlexDi, flexDi, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexDd))
            {
                ImpContext.SetMenuValue(this.MenuFlexDd, flexDd, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexDb))
            {
                ImpContext.SetMenuValue(this.MenuFlexDb, flexDb, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexDo))
            {
                ImpContext.SetMenuValue(this.MenuFlexDo, flexDo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(flexDc))
            {
                ImpContext.SetMenuValue(this.MenuFlexDc, flexDc, KeywordHit);
            }

            // clean up
            ImpContext.PropagateMigratedItems(GuiFileSection);
        }

        /// <summary>
        /// Loads all model data i.e. menu definitions in this map and appends them to 
        /// the provided storage object for a specific rigid elastic geometric set (only one type).
        /// </summary>            
        /// <param name="ImpContext">A context holding the keyword store and input deck (used in SimMenuPlugins)
        /// (see NestedKeywordMenu.FindKeyword) </param>
        /// <param name="GuiFileSection">The object we're adding our menu items to</param>
        private void RunImportRigidElastic(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            bool KeywordHit = false;

            string rigidElasticGeomSetName = ImpContext.ReadKeywordValue(this.KeywordRigidElasticSetName, ref KeywordHit);

            string rigidElasticBuo = ImpContext.ReadKeywordValue(this.KeywordRigidElasticBuoyOption, ref KeywordHit);

            string rigidElasticECurve = ImpContext.ReadKeywordValue(this.KeywordRigidElasticECurve, ref KeywordHit);

            string rigidElasticE = ImpContext.ReadKeywordValue(this.KeywordRigidElasticE, ref KeywordHit);

            string rigidElasticG = ImpContext.ReadKeywordValue(this.KeywordRigidElasticG, ref KeywordHit);

            string rigidElasticDo = ImpContext.ReadKeywordValue(this.KeywordRigidElasticDo, ref KeywordHit);

            string rigidElasticDi = ImpContext.ReadKeywordValue(this.KeywordRigidElasticDi, ref KeywordHit);

            string rigidElasticrho = ImpContext.ReadKeywordValue(this.KeywordRigidElasticrho, ref KeywordHit);

            string rigidElasticA = ImpContext.ReadKeywordValue(this.KeywordRigidElasticA, ref KeywordHit);

            string rigidElasticI = ImpContext.ReadKeywordValue(this.KeywordRigidElasticI, ref KeywordHit);

            string rigidElasticJ = ImpContext.ReadKeywordValue(this.KeywordRigidElasticJ, ref KeywordHit);

            string rigidElasticDb = ImpContext.ReadKeywordValue(this.KeywordRigidElasticDb, ref KeywordHit);

            string rigidElasticDd = ImpContext.ReadKeywordValue(this.KeywordRigidElasticDd, ref KeywordHit);

            string rigidElasticDc = ImpContext.ReadKeywordValue(this.KeywordRigidElasticDc, ref KeywordHit);

            // main menu
            ImpContext.SetMenuValue(this.MenuRigidElasticSetName, rigidElasticGeomSetName, KeywordHit);

            if (!string.IsNullOrEmpty(rigidElasticBuo))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticBuoyancy, rigidElasticBuo, KeywordHit);
            }

            // only one of these
            if (!string.IsNullOrEmpty(rigidElasticECurve))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticE, rigidElasticECurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(rigidElasticE))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticE, rigidElasticE, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticG))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticG, rigidElasticG, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticDo))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticDo, rigidElasticDo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticDi))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticDi, rigidElasticDi, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticrho))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticrho, rigidElasticrho, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticA))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticA, rigidElasticA, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticI))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticI, rigidElasticI, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticJ))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticJ, rigidElasticJ, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticDd))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticDd, rigidElasticDd, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticDb))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticDb, rigidElasticDb, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidElasticDc))
            {
                ImpContext.SetMenuValue(this.MenuRigidElasticDc, rigidElasticDc, KeywordHit);
            }

            // clean up
            ImpContext.PropagateMigratedItems(GuiFileSection);
        }

        /// <summary>
        /// Loads all model data i.e. menu definitions in this map and appends them to 
        /// the provided storage object for a specific riegid plastic geometric set (only one type).
        /// </summary>
        /// <param name="ImpContext">A context holding the keyword store and input deck (used in SimMenuPlugins)
        /// (see NestedKeywordMenu.FindKeyword) </param>
        /// <param name="GuiFileSection">The object we're adding our menu items to</param>
        private void RunImportRigidPlastic(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            bool KeywordHit = false;

            string rigidPlasticGeomSetName = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticSetName, ref KeywordHit);

            string rigidPlasticBuo = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticBuoyOption, ref KeywordHit);

            string rigidPlasticHardening = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticHardeningName, ref KeywordHit);

            string rigidPlasticE = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticE, ref KeywordHit);

            string rigidPlasticG = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticG, ref KeywordHit);

            string rigidPlasticDo = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticDo, ref KeywordHit);

            string rigidPlasticDi = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticDi, ref KeywordHit);

            string rigidPlasticrho = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticrho, ref KeywordHit);

            string rigidPlasticA = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticA, ref KeywordHit);

            string rigidPlasticI = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticI, ref KeywordHit);

            string rigidPlasticJ = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticJ, ref KeywordHit);

            string rigidPlasticDb = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticDb, ref KeywordHit);

            string rigidPlasticDd = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticDd, ref KeywordHit);

            string rigidPlasticDc = ImpContext.ReadKeywordValue(this.KeywordRigidPlasticDc, ref KeywordHit);

            // main menu
            ImpContext.SetMenuValue(this.MenuRigidPlasticSetName, rigidPlasticGeomSetName, KeywordHit);

            if (!string.IsNullOrEmpty(rigidPlasticBuo))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticBuoyancy, rigidPlasticBuo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticHardening))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticHardening, rigidPlasticHardening, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticE))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticE, rigidPlasticE, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticG))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticG, rigidPlasticG, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticDo))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticDo, rigidPlasticDo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticDi))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticDi, rigidPlasticDi, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticrho))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticrho, rigidPlasticrho, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticA))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticA, rigidPlasticA, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticI))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticI, rigidPlasticI, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticJ))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticJ, rigidPlasticJ, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticDd))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticDd, rigidPlasticDd, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticDb))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticDb, rigidPlasticDb, KeywordHit);
            }

            if (!string.IsNullOrEmpty(rigidPlasticDc))
            {
                ImpContext.SetMenuValue(this.MenuRigidPlasticDc, rigidPlasticDc, KeywordHit);
            }

            // clean up
            ImpContext.PropagateMigratedItems(GuiFileSection);
        }

        /// <summary>
        /// Loads all model data i.e. menu definitions in this map and appends them to 
        /// the provided storage object for a specific mooring geometric set (only one type).
        /// </summary>
        /// <param name="ImpContext">A context holding the keyword store and input deck (used in SimMenuPlugins)
        /// (see NestedKeywordMenu.FindKeyword) </param>
        /// <param name="GuiFileSection">The object we're adding our menu items to</param>
        private void RunImportMooring(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            bool KeywordHit = false;

            string mooringGeomSetName = ImpContext.ReadKeywordValue(this.KeywordMooringSetName, ref KeywordHit);

            string mooringEACurve = ImpContext.ReadKeywordValue(this.KeywordMooringEACurve, ref KeywordHit);

            string mooringEA = ImpContext.ReadKeywordValue(this.KeywordMooringEA, ref KeywordHit);

            string mooringM = ImpContext.ReadKeywordValue(this.KeywordMooringM, ref KeywordHit);

            string mooringDo = ImpContext.ReadKeywordValue(this.KeywordMooringDo, ref KeywordHit);

            string mooringDd = ImpContext.ReadKeywordValue(this.KeywordMooringDd, ref KeywordHit);

            string mooringDb = ImpContext.ReadKeywordValue(this.KeywordMooringDb, ref KeywordHit);

            // main menu
            ImpContext.SetMenuValue(this.MenuMooringSetName, mooringGeomSetName, KeywordHit);

            // only one of these
            if (!string.IsNullOrEmpty(mooringEACurve))
            {
                ImpContext.SetMenuValue(this.MenuMooringEA, mooringEACurve, KeywordHit);
            }
            else if (!string.IsNullOrEmpty(mooringEA))
            {
                ImpContext.SetMenuValue(this.MenuMooringEA, mooringEA, KeywordHit);
            }

            if (!string.IsNullOrEmpty(mooringM))
            {
                ImpContext.SetMenuValue(this.MenuMooringM, mooringM, KeywordHit);
            }

            if (!string.IsNullOrEmpty(mooringDo))
            {
                ImpContext.SetMenuValue(this.MenuMooringDo, mooringDo, KeywordHit);
            }

            if (!string.IsNullOrEmpty(mooringDd))
            {
                ImpContext.SetMenuValue(this.MenuMooringDd, mooringDd, KeywordHit);
            }

            if (!string.IsNullOrEmpty(mooringDb))
            {
                ImpContext.SetMenuValue(this.MenuMooringDb, mooringDb, KeywordHit);
            }

            // clean up
            ImpContext.PropagateMigratedItems(GuiFileSection);
        }

        #endregion generate/import
    }
}
