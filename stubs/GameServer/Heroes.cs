// Stand-in for the game server: the static tables (heroes, monsters, guards, items, race forms)
// from Data/Tables.json, and the hero and item requests of CharacterMsg.
using System;
using System.Collections.Generic;
using System.Linq;
using MxNetwork;

namespace GameServer
{
    /// <summary>The static tables that the server sends, read once from GameServerData/Tables.json.</summary>
    public static class Tables
    {
        public class EffectRecord
        {
            public BaseEquip.TARGETTYPE Target;
            public BaseEquip.Effect.EFFECTATTRIBUTE Attribute;
            public short Value;
            public BaseEquip.Effect.MODIFIER Modifier;
        }

        public class ItemRecord
        {
            public string Name;
            public string Description = string.Empty;
            public BaseItem.ITEM_TYPE Type = BaseItem.ITEM_TYPE.技能;
            public BaseItem.WEAPON_TYPE WeaponType = BaseItem.WEAPON_TYPE.未知;
            public byte UseLv = 1;
            public byte Quality = 1;
            public Dictionary<BaseCharacter.ATTI_TYPE, int> Attributes = new Dictionary<BaseCharacter.ATTI_TYPE, int>();
            public List<EffectRecord> Effects = new List<EffectRecord>();
            public uint AbsorbExp;
            public ushort[] SoulCounts = new ushort[5];
            public string Target;
            public ushort UseCount;
            public Dictionary<string, ushort> Materials = new Dictionary<string, ushort>();
        }

        public class CharacterRecord
        {
            public string Name;
            public string Description = string.Empty;
            public BaseCharacter.CHAR_TYPE Type = BaseCharacter.CHAR_TYPE.将领;
            public byte Star = 1;
            public BaseCharacter.PROFESSION_TYPE Profession = BaseCharacter.PROFESSION_TYPE.战将;
            public BaseCharacter.ROLE_TYPE Role = BaseCharacter.ROLE_TYPE.普通;
            public BaseCharacter.ATK_TYPE Attack = BaseCharacter.ATK_TYPE.近战;
            public ushort[] Attributes = new ushort[(int)BaseCharacter.ATTI_TYPE.MAX];
            public byte[] Growth = new byte[(int)BaseCharacter.ATTI_TYPE.MAX];
            public string Weapon = string.Empty;
            public string[] Skills = new string[0];
            public int Life = 1000;
            public BaseCharacter.ANIM_TYPE Anim = BaseCharacter.ANIM_TYPE.无;
        }

        /// <summary>Numbers of the game that the inventory reply and the handlers use.</summary>
        public class SettingsRecord
        {
            public uint[] HeroExp;
            public int EquipSale, SoulSale, SoulPill, SoulMoney, RecruitMoney, RecruitGold, Recruit10Money, Recruit10Gold, PillToExp;
            public int BaseDepExp, DevResExp, DevResRate;
            public byte DeltaDepLv, MaxLvLimitBase, Skill2Unlock, Skill3Unlock;
            public int[] QualityLimitLv;
            public ushort UnlockGuardGold;
            public int WeaponSwapMoney;
            public string[] StartHeroes = new string[0];
            public Dictionary<string, int> StartItems = new Dictionary<string, int>();
        }

        class DataFile
        {
            public SettingsRecord Settings;
            public List<ItemRecord> Skills, Weapons, Gear, Jewelry, Amulets, Boots, Souls, Synthesis, Others;
            public List<CharacterRecord> Heroes, Monsters, Guards, Servants;
            public List<RaceForm> RaceForms;
        }

        public static readonly SettingsRecord Settings;
        /// <summary>Skills and host skills (主公技), and weapons, by name.</summary>
        public static readonly Dictionary<string, BaseEquip> Skills;
        public static readonly Dictionary<string, BaseItem> Weapons;
        public static readonly List<BaseCharacter> Heroes, Monsters, Guards, Servants;
        public static readonly List<BaseEquip> Gear, HostSkills;
        public static readonly List<BaseItem> Jewelry, Amulets, Boots, Others;
        public static readonly List<HeroSoul> Souls;
        public static readonly List<SynthesisData> Synthesis;
        public static readonly List<RaceForm> RaceForms;

        static Tables()
        {
            DataFile file = DataFiles.Load<DataFile>("Tables.json");
            Settings = file.Settings;
            Skills = file.Skills.ToDictionary(r => r.Name, r => Equip(r));
            Weapons = file.Weapons.ToDictionary(r => r.Name, r => Item(new BaseItem(), r));
            HostSkills = Skills.Values.Where(s => s.itemType == BaseItem.ITEM_TYPE.主公技).ToList();
            Heroes = file.Heroes.Select(Character).ToList();
            Monsters = file.Monsters.Select(Character).ToList();
            Guards = file.Guards.Select(Character).ToList();
            Servants = file.Servants.Select(Character).ToList();
            Gear = file.Gear.Select(Equip).ToList();
            Jewelry = file.Jewelry.Select(r => Item(new BaseItem(), r)).ToList();
            Amulets = file.Amulets.Select(r => Item(new BaseItem(), r)).ToList();
            Boots = file.Boots.Select(r => Item(new BaseItem(), r)).ToList();
            Others = file.Others.Select(r => Item(new BaseItem(), r)).ToList();
            RaceForms = file.RaceForms;
            Souls = file.Souls.Select(r => Item(new HeroSoul
            {
                dropMap = string.Empty,
                absorbExp = r.AbsorbExp,
                totalCount1 = r.SoulCounts[0],
                totalCount2 = r.SoulCounts[1],
                totalCount3 = r.SoulCounts[2],
                totalCount4 = r.SoulCounts[3],
                totalCount5 = r.SoulCounts[4],
            }, r)).ToList();
            Synthesis = file.Synthesis.Select(r =>
            {
                SynthesisData s = Item(new SynthesisData { targetItem = r.Target, useCount = r.UseCount }, r);
                s.materialItems.AddRange(r.Materials.Select(m => new SynthesisData.MaterialInfo { item = m.Key, count = m.Value }));
                return s;
            }).ToList();
        }

        static T Item<T>(T item, ItemRecord r) where T : BaseItem
        {
            item.key = item.name = r.Name;
            item.description = r.Description;
            item.itemType = r.Type;
            item.weaponType = r.WeaponType;
            item.useLv = r.UseLv;
            item.icon = r.Name;
            item.qualityGrade = r.Quality;
            foreach (KeyValuePair<BaseCharacter.ATTI_TYPE, int> a in r.Attributes)
            {
                item.attributeParams[a.Key] = new BaseItem.AttributeParam { type = a.Key, value = a.Value, growthValue = 1 };
            }
            return item;
        }

        static BaseEquip Equip(ItemRecord r)
        {
            BaseEquip equip = Item(new BaseEquip(), r);
            equip.spend = equip.initSpend = 10;
            equip.Cooldown = equip.initCooldown = 2;
            equip.useCount = 1;
            equip.condition = BaseEquip.EFFECTCONDITION.玩家选择;
            equip.castTargetType = r.Effects.Count > 0 ? r.Effects[0].Target : BaseEquip.TARGETTYPE.单人;
            foreach (EffectRecord e in r.Effects)
            {
                equip.effects.Add(new BaseEquip.Effect { targetType = e.Target, effectAttrube = e.Attribute, Value = e.Value, initValue = e.Value, modifier = e.Modifier, duration = 1, initDuration = 1 });
            }
            return equip;
        }

        static BaseCharacter Character(CharacterRecord r)
        {
            BaseCharacter c = new BaseCharacter();
            c.key = c.name = r.Name;
            c.description = r.Description;
            c.charType = r.Type;
            c.starNum = r.Star;
            c.roleType = r.Role;
            c.professionType = r.Profession;
            c.atkType = r.Attack;
            c.attributes = r.Attributes;
            c.attributesGrowth = r.Growth;
            c.Life = r.Life;
            c.animType = r.Anim;
            if (Weapons.TryGetValue(r.Weapon, out BaseItem weapon))
            {
                c.defaultEquip = r.Weapon;
                c.weapon = weapon;
            }
            for (int i = 0; i < r.Skills.Length; i++)
            {
                c.skillNames[i] = r.Skills[i];
                c.skills[i] = Skills[r.Skills[i]];
            }
            return c;
        }

        public static BaseCharacter Hero(string name)
        {
            return Heroes.FirstOrDefault(h => h.name == name);
        }

        /// <summary>The item of any table (not heroes), by name, or null.</summary>
        public static BaseItem FindItem(string name)
        {
            return Jewelry.Concat(Amulets).Concat(Boots).Concat(Gear).Concat(Others).Concat(Souls).Concat(Synthesis)
                .Concat(Weapons.Values).Concat(Skills.Values).FirstOrDefault(i => i.name == name);
        }
    }

    public partial class Server
    {
        partial void RegisterHeroes()
        {
            On(PACKET_DEFINE._1006_GET_NPC_HERO, (s, rq, reply) => WriteCharacters(Tables.Heroes, reply));
            On(PACKET_DEFINE._1007_GET_NPC_MONSTER, (s, rq, reply) => WriteCharacters(Tables.Monsters, reply));
            On(PACKET_DEFINE._1008_GET_NPC_GUARD, (s, rq, reply) => WriteGuards(reply));
            On(PACKET_DEFINE._1009_GET_ITEM_GEAR, (s, rq, reply) => WriteEquips(Tables.Gear, reply));
            On(PACKET_DEFINE._1010_GET_ITEM_INVENTORY, (s, rq, reply) => WriteInventory(reply));
            On(PACKET_DEFINE._1011_GET_RECRUIT, Recruit);
            On(PACKET_DEFINE._1012_GET_RECRUIT_10, Recruit10);
            On(PACKET_DEFINE._1034_GENERIC_HERO, GenericHero);
            On(PACKET_DEFINE._1035_EAT_SOUL, EatSoul);
            On(PACKET_DEFINE._1036_SALE_SOUL, SaleSoul);
            On(PACKET_DEFINE._1037_HERO_DEVELOP, HeroDevelop);
            On(PACKET_DEFINE._1038_HERO_EAT_PILL, (s, rq, reply) => EatPill(s.Player.Mansion, rq.ReadString(), rq.ReadUInt32(), reply));
            On(PACKET_DEFINE._1039_HERO_EAT_PILL_FAST, (s, rq, reply) => EatPill(s.Player.Mansion, rq.ReadString(), null, reply));
            On(PACKET_DEFINE._1028_SKILL_LVUP, SkillLvUp);
            On(PACKET_DEFINE._1040_WEAPON_LVUP, WeaponLvUp);
            On(PACKET_DEFINE._1041_WEAPON_LVSWAP, WeaponLvSwap);
            On(PACKET_DEFINE._1042_EQUIP_LVUP, EquipLvUp);
            On(PACKET_DEFINE._1043_JEWELRY_CHANGE, (s, rq, reply) => EquipChange(s.Player.Mansion, 0, Tables.Jewelry, rq, reply));
            On(PACKET_DEFINE._1044_AMULET_CHANGE, (s, rq, reply) => EquipChange(s.Player.Mansion, 1, Tables.Amulets, rq, reply));
            On(PACKET_DEFINE._1045_BOOTS_CHANGE, (s, rq, reply) => EquipChange(s.Player.Mansion, 2, Tables.Boots, rq, reply));
            On(PACKET_DEFINE._1046_SALE_EQUIP, SaleEquip);
            On(PACKET_DEFINE._1047_ITEM_SYNTHESIS, ItemSynthesis);
            On(PACKET_DEFINE._1029_RENAME_SERVANT, RenameServant);
        }

        /// <summary>The starting heroes, seated in the formation, and items of a new mansion.</summary>
        static void StartMansion(Mansion mansion)
        {
            foreach (string hero in Tables.Settings.StartHeroes)
            {
                mansion.AddHero(NewHero(Tables.Hero(hero)));
            }
            mansion.SetFormation(Tables.Settings.StartHeroes);
            foreach (KeyValuePair<string, int> item in Tables.Settings.StartItems)
            {
                mansion.AddEquip(item.Key, item.Value);
            }
        }

        /// <summary>A hero at level 1 and quality 1, as the client makes one from a recruit.</summary>
        static InstCharacter NewHero(BaseCharacter bc)
        {
            InstCharacter ic = new InstCharacter();
            ic.Create(bc);
            ic.QualityUp(1, bc);
            ic.ExpMax = Tables.Settings.HeroExp[0];
            ic.depExpMax = (uint)Tables.Settings.BaseDepExp;
            return ic;
        }

        /// <summary>One recruit: the first hero of the table that the player lacks, or, when it has
        /// them all, ten souls of a hero taken in turn.</summary>
        static string Draw(Mansion mansion, out ushort souls)
        {
            BaseCharacter bc = Tables.Heroes.FirstOrDefault(h => mansion.GetHero(h.name) == null);
            souls = 0;
            if (bc == null)
            {
                bc = Tables.Heroes[mansion.HeroSoulInfos.Count % Tables.Heroes.Count];
                souls = 10;
                mansion.AddHeroSoul(bc.name + "将魂", souls);
            }
            else
            {
                mansion.AddHero(NewHero(bc));
            }
            return bc.name;
        }

        /// <summary>The hero of a soul, and the soul count, refused with 9054 when short of it.</summary>
        static BaseCharacter TakeSouls(Mansion mansion, string soulName, uint count)
        {
            BaseCharacter bc = Tables.Hero(soulName.Replace("将魂", string.Empty));
            Mansion.GuardInfo souls = mansion.GetHeroSoul(soulName);
            if (bc == null || souls == null || souls.count < count)
            {
                throw new Refusal(9054);
            }
            souls.count -= count;
            return bc;
        }

        /// <summary>Makes the hero of a soul, or raises its quality: the souls of the next grade,
        /// and money and pills of the soul price times grade and stars.</summary>
        void GenericHero(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string soulName = request.ReadString();
            HeroSoul soul = Tables.Souls.First(s => s.name == soulName);
            InstCharacter ic = mansion.GetHero(soulName.Replace("将魂", string.Empty));
            byte grade = (byte)(ic == null ? 1 : ic.qualityGrade + 1);
            ushort[] counts = { soul.totalCount1, soul.totalCount2, soul.totalCount3, soul.totalCount4, soul.totalCount5 };
            if (grade > counts.Length)
            {
                throw new Refusal(9056);
            }
            BaseCharacter bc = Tables.Hero(soulName.Replace("将魂", string.Empty));
            Mansion.GuardInfo souls = mansion.GetHeroSoul(soulName);
            if (souls == null || souls.count < counts[grade - 1])
            {
                throw new Refusal(9054);
            }
            ulong price = (ulong)(grade * bc.starNum);
            if (mansion.expPill < price * (ulong)Tables.Settings.SoulPill)
            {
                throw new Refusal(9051);
            }
            Pay(mansion, price * (ulong)Tables.Settings.SoulMoney, 0);
            souls.count -= counts[grade - 1];
            mansion.expPill -= price * (ulong)Tables.Settings.SoulPill;
            if (ic == null)
            {
                ic = NewHero(bc);
                mansion.AddHero(ic);
            }
            else
            {
                ic.QualityUp(grade, bc);
            }
            reply.Write(soulName);
            reply.Write(souls.count);
            reply.Write(grade);
            reply.Write((uint)mansion.developRes);
            reply.Write(ic.depExpMax);
            reply.Write(mansion.money);
            reply.Write(mansion.expPill);
            if (grade == 1)
            {
                InstCharacter.Read(ic, ref reply);
            }
        }

        /// <summary>A hundred life a soul, up to the hero's full life (9078 when it is full).</summary>
        void EatSoul(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string soulName = request.ReadString();
            uint count = request.ReadUInt32();
            InstCharacter ic = mansion.GetHero(soulName.Replace("将魂", string.Empty));
            if (ic == null)
            {
                throw new Refusal(9035);
            }
            if (ic.Life >= ic.bsc.Life)
            {
                throw new Refusal(9078);
            }
            TakeSouls(mansion, soulName, count);
            ic.Life = (int)Math.Min(ic.bsc.Life, ic.Life + 100 * count);
            reply.Write(soulName);
            reply.Write(mansion.GetHeroSoul(soulName).count);
            reply.Write(ic.Life);
        }

        /// <summary>Souls sold for pills: the sale price times the hero's stars, a soul.</summary>
        void SaleSoul(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string soulName = request.ReadString();
            ushort count = request.ReadUInt16();
            BaseCharacter bc = TakeSouls(mansion, soulName, count);
            uint pills = (uint)(Tables.Settings.SoulSale * bc.starNum * count);
            mansion.expPill += pills;
            reply.Write(pills);
            reply.Write(mansion.expPill);
        }

        /// <summary>The player's hero of that name, refused with 9035 when it has none.</summary>
        static InstCharacter OwnHero(Mansion mansion, string name)
        {
            return mansion.GetHero(name) ?? throw new Refusal(9035);
        }

        /// <summary>Development points from resources and equipment (the client's own sums);
        /// a level a full bar, at most one per five hero levels (9052 when the hero is too low).</summary>
        void HeroDevelop(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            InstCharacter ic = OwnHero(mansion, request.ReadString());
            int devRes = request.ReadInt32();
            int count = request.ReadUInt8();
            Dictionary<string, int> equips = new Dictionary<string, int>();
            for (int i = 0; i < count; i++)
            {
                equips[request.ReadString()] = request.ReadInt32();
            }
            if (ic.depLv >= ic.Lv / 5)
            {
                throw new Refusal(9052);
            }
            if (devRes > mansion.developRes || equips.Any(e => !mansion.EquipList.TryGetValue(e.Key, out string n) || int.Parse(n) < e.Value))
            {
                throw new Refusal(9054);
            }
            long gain = (long)devRes * Tables.Settings.DevResExp;
            foreach (KeyValuePair<string, int> e in equips)
            {
                BaseItem item = Tables.FindItem(e.Key);
                gain += (long)Tables.Settings.BaseDepExp * item.qualityGrade * item.useLv * e.Value;
                mansion.AddEquip(e.Key, -e.Value);
            }
            mansion.developRes -= devRes;
            ic.depExp = (uint)Math.Min(uint.MaxValue, ic.depExp + gain);
            while (ic.depExp >= ic.depExpMax && ic.depLv < ic.Lv / 5)
            {
                ic.depExp -= ic.depExpMax;
                ic.depLv++;
                ic.depExpMax = (uint)(Tables.Settings.BaseDepExp * (ic.depLv + 1));
            }
            if (devRes > 0)
            {
                reply.Write(mansion.developRes);
            }
            reply.Write((int)ic.depExpMax);
            reply.Write(ic.depExp);
            reply.Write(ic.depLv);
            reply.Write(ic.depExpMax);
        }

        /// <summary>Pills to experience, levels up to the mansion level (9076 when the hero is
        /// there, 9051 when short of pills); with no count, the pills the next level needs.</summary>
        static void EatPill(Mansion mansion, string heroName, uint? pills, MxNwkPacket reply)
        {
            InstCharacter ic = OwnHero(mansion, heroName);
            ulong perPill = (ulong)Tables.Settings.PillToExp;
            ulong eat = pills ?? Math.Min(mansion.expPill, (ic.ExpMax - Math.Min(ic.Exp, ic.ExpMax) + perPill - 1) / perPill);
            if (ic.Lv >= mansion.lv)
            {
                throw new Refusal(9076);
            }
            if (mansion.expPill < eat || mansion.expPill == 0)
            {
                throw new Refusal(9051);
            }
            mansion.expPill -= eat;
            ic.Exp += eat * perPill;
            while (ic.Exp >= ic.ExpMax && ic.Lv < mansion.lv)
            {
                ic.Exp -= ic.ExpMax;
                ic.LvUp(ic.Lv + 1, Tables.Hero(ic.bsc.name));
                ic.ExpMax = Tables.Settings.HeroExp[Math.Min(ic.Lv, Tables.Settings.HeroExp.Length) - 1];
            }
            reply.Write(mansion.expPill);
            reply.Write(ic.Exp);
            reply.Write(ic.Lv);
        }

        /// <summary>A skill level for money, up to the hero's level (9067).</summary>
        void SkillLvUp(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            InstCharacter ic = OwnHero(mansion, request.ReadString());
            int index = request.ReadUInt8() - 1;
            InstItem skill = index >= 0 && index < ic.instItems.Length ? ic.instItems[index] : null;
            if (skill == null)
            {
                throw new Refusal(9038);
            }
            if (skill.Lv >= ic.Lv)
            {
                throw new Refusal(9067);
            }
            Pay(mansion, BaseItem.GetSkillLvUpMoney(skill.Lv + 1), 0);
            skill.LvUp((byte)(skill.Lv + 1), BaseItem.ITEM_TYPE.技能, ic.bsc.skills[index]);
            reply.Write((uint)skill.ExpMax);
            reply.Write(mansion.money);
            reply.Write(skill.Lv);
        }

        /// <summary>A weapon level for money, up to the hero's level (9068).</summary>
        void WeaponLvUp(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            InstCharacter ic = OwnHero(mansion, request.ReadString());
            InstItem weapon = ic.instWeapon ?? throw new Refusal(9038);
            if (weapon.Lv >= ic.Lv)
            {
                throw new Refusal(9068);
            }
            ulong expMax = weapon.ExpMax;
            Pay(mansion, BaseItem.GetWeaponLvUpMoney(weapon.Lv + 1), 0);
            weapon.LvUp((byte)(weapon.Lv + 1), BaseItem.ITEM_TYPE.装备, ic.bsc.weapon);
            reply.Write(ic.name);
            reply.Write(expMax);
            reply.Write(mansion.money);
            reply.Write(weapon.Lv);
            reply.Write(weapon.ExpMax);
        }

        /// <summary>Swaps two heroes' weapon levels, for the swap price grown 5% a level.</summary>
        void WeaponLvSwap(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name1 = request.ReadString();
            string name2 = request.ReadString();
            InstItem w1 = OwnHero(mansion, name1).instWeapon;
            InstItem w2 = OwnHero(mansion, name2).instWeapon;
            if (w1 == null || w2 == null)
            {
                throw new Refusal(9038);
            }
            ulong price = (ulong)Math.Ceiling(Tables.Settings.WeaponSwapMoney * Math.Pow(1.05, Math.Max(w1.Lv, w2.Lv)));
            Pay(mansion, price, 0);
            (w1.Lv, w2.Lv) = (w2.Lv, w1.Lv);
            (w1.Exp, w2.Exp) = (w2.Exp, w1.Exp);
            (w1.ExpMax, w2.ExpMax) = (w2.ExpMax, w1.ExpMax);
            reply.Write(name1);
            reply.Write(name2);
            reply.Write(price);
        }

        /// <summary>A level of the jewelry, amulet or boots of a hero, for money, up to the item's
        /// level limit (9069).</summary>
        void EquipLvUp(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            BaseItem.ITEM_TYPE type = (BaseItem.ITEM_TYPE)request.ReadUInt32();
            InstCharacter ic = OwnHero(mansion, request.ReadString());
            int slot = Array.IndexOf(new[] { BaseItem.ITEM_TYPE.饰品, BaseItem.ITEM_TYPE.护符, BaseItem.ITEM_TYPE.靴子 }, type);
            InstItem equip = slot >= 0 ? ic.instEquips[slot] : null;
            if (equip == null)
            {
                throw new Refusal(9038);
            }
            if (equip.Lv >= Tables.Settings.MaxLvLimitBase * equip.Item.qualityGrade)
            {
                throw new Refusal(9069);
            }
            Pay(mansion, BaseItem.GetEquipLvUpMoney(equip.Lv + 1, equip.Item.useLv), 0);
            equip.Lv++;
            equip.ExpMax = BaseItem.GetEquipLvUpMoney(equip.Lv + 1, equip.Item.useLv);
            reply.Write(equip.ExpMax);
            reply.Write(mansion.money);
            reply.Write(equip.Lv);
        }

        /// <summary>Puts an owned item (or, with no name, nothing) in a hero's slot; the item that
        /// was there becomes development resources.</summary>
        static void EquipChange(Mansion mansion, int slot, List<BaseItem> table, MxNwkPacket request, MxNwkPacket reply)
        {
            InstCharacter ic = OwnHero(mansion, request.ReadString());
            string name = request.ReadString();
            BaseItem item = table.FirstOrDefault(i => i.name == name);
            if (name.Length > 0 && (item == null || !mansion.EquipList.ContainsKey(name)))
            {
                throw new Refusal(9038);
            }
            if (item != null && item.useLv > ic.Lv)
            {
                throw new Refusal(9052);
            }
            mansion.developRes += InstItem.GetDevelopRes(Tables.Settings.DevResRate, ic.instEquips[slot]);
            ic.instEquips[slot] = item == null ? null : new InstItem { Item = item, ExpMax = BaseItem.GetEquipLvUpMoney(1, item.useLv), ownerName = ic.name };
            mansion.AddEquip(name, -1);
            reply.Write(mansion.developRes);
        }

        /// <summary>Sells one owned item for the sale price times its quality.</summary>
        void SaleEquip(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            BaseItem item = Tables.FindItem(name);
            if (item == null || !mansion.EquipList.ContainsKey(name))
            {
                throw new Refusal(9038);
            }
            uint price = (uint)(Tables.Settings.EquipSale * item.qualityGrade);
            mansion.AddEquip(name, -1);
            mansion.money += price;
            reply.Write(price);
            reply.Write(mansion.money);
        }

        /// <summary>Makes the target item of a recipe from its fragments and materials (9054
        /// when short of either).</summary>
        void ItemSynthesis(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string key = request.ReadString();
            SynthesisData recipe = Tables.Synthesis.FirstOrDefault(r => r.key == key) ?? throw new Refusal(9038);
            Mansion.GuardInfo pieces = mansion.GetSynthesisItem(recipe.name);
            if (pieces == null || pieces.count < recipe.useCount
                || recipe.materialItems.Any(m => !mansion.EquipList.TryGetValue(m.item, out string n) || int.Parse(n) < m.count))
            {
                throw new Refusal(9054);
            }
            mansion.AddEquip(recipe.targetItem, 1);
            foreach (SynthesisData.MaterialInfo m in recipe.materialItems)
            {
                mansion.AddEquip(m.item, -m.count);
            }
            mansion.RemoveSynthesisItem(recipe.name, recipe.useCount);
            reply.Write(recipe.name);
        }

        /// <summary>Gives a servant a new name, refused for no servant (9032) or a name in use (9012).</summary>
        void RenameServant(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            string name = request.ReadString();
            string newName = request.ReadString();
            InstCharacter servant = mansion.GetServant(name) ?? throw new Refusal(9032);
            if (newName.Length == 0 || mansion.ServantNpces.Values.Any(s => s.byName == newName || s.name == newName))
            {
                throw new Refusal(9012);
            }
            servant.byName = newName;
            reply.Write(name);
            reply.Write(newName);
        }

        void Recruit(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            string name = Draw(session.Player.Mansion, out ushort souls);
            Count(session.Player, StatisticsData.INFO_TYPE.招募);
            reply.Write(name);
            reply.Write(souls);
            if (souls == 0)
            {
                reply.Write((uint)Tables.Settings.BaseDepExp);
            }
        }

        /// <summary>Ten recruits, for money (index 1) or gems (otherwise).</summary>
        void Recruit10(Session session, MxNwkPacket request, MxNwkPacket reply)
        {
            Mansion mansion = session.Player.Mansion;
            int index = request.ReadUInt8();
            if (index == 1)
            {
                Pay(mansion, (ulong)Tables.Settings.Recruit10Money, 0);
            }
            else
            {
                Pay(mansion, 0, (ulong)Tables.Settings.Recruit10Gold);
            }
            Count(session.Player, StatisticsData.INFO_TYPE.招募, 10);
            reply.Write(mansion.money);
            reply.Write(mansion.gold);
            reply.Write(index);
            reply.Write((uint)Tables.Settings.BaseDepExp);
            for (int i = 0; i < 10; i++)
            {
                reply.Write(Draw(mansion, out ushort souls));
                reply.Write(souls);
            }
        }

        /// <summary>The guard and item tables, sent before a mansion's hero message, which names the equipment
        /// of its heroes. Gear and monsters come with their own requests (the client adds them
        /// to lists that this message does not clear).</summary>
        void PushTables(Session session)
        {
            Push(session, PACKET_DEFINE._1008_GET_NPC_GUARD, WriteGuards);
            Push(session, PACKET_DEFINE._1010_GET_ITEM_INVENTORY, WriteInventory);
        }

        /// <summary>The guard table, after the price of unlocking a guard.</summary>
        static void WriteGuards(MxNwkPacket pkt)
        {
            pkt.Write(Tables.Settings.UnlockGuardGold);
            WriteCharacters(Tables.Guards, pkt);
        }

        /// <summary>A list as the client reads it: a count byte, then each record.</summary>
        static void WriteList<T>(List<T> list, MxNwkPacket pkt, Action<T, MxNwkPacket> write)
        {
            pkt.Write((byte)list.Count);
            foreach (T record in list)
            {
                write(record, pkt);
            }
        }

        static void WriteCharacters(List<BaseCharacter> list, MxNwkPacket pkt)
        {
            WriteList(list, pkt, (c, p) => BaseCharacter.Read(c, ref p));
        }

        static void WriteEquips(List<BaseEquip> list, MxNwkPacket pkt)
        {
            WriteList(list, pkt, (e, p) => BaseEquip.Read(e, ref p));
        }

        static void WriteItems(List<BaseItem> list, MxNwkPacket pkt)
        {
            WriteList(list, pkt, (i, p) => BaseItem.Read(i, ref p));
        }

        static void WriteInventory(MxNwkPacket pkt)
        {
            Tables.SettingsRecord t = Tables.Settings;
            pkt.Write((byte)t.HeroExp.Length);
            foreach (uint exp in t.HeroExp)
            {
                pkt.Write(exp);
            }
            foreach (int v in new[] { t.EquipSale, t.SoulSale, t.SoulPill, t.SoulMoney, t.Recruit10Money, t.Recruit10Gold, t.PillToExp, t.BaseDepExp })
            {
                pkt.Write(v);
            }
            pkt.Write(t.DeltaDepLv);
            pkt.Write(t.MaxLvLimitBase);
            pkt.Write(t.DevResExp);
            pkt.Write(t.DevResRate);
            pkt.Write(t.Skill2Unlock);
            pkt.Write(t.Skill3Unlock);
            WriteEquips(Tables.HostSkills, pkt);
            pkt.Write((byte)0);
            WriteItems(Tables.Others, pkt);
            pkt.Write((byte)0);
            WriteList(Tables.Souls, pkt, (soul, p) => HeroSoul.Read(soul, ref p));
            pkt.Write((byte)0);
            WriteList(Tables.RaceForms, pkt, (form, p) => RaceForm.Read(form, ref p));
            WriteItems(Tables.Jewelry, pkt);
            WriteItems(Tables.Amulets, pkt);
            WriteItems(Tables.Boots, pkt);
            pkt.Write((byte)0);
            WriteList(Tables.Synthesis, pkt, (data, p) => SynthesisData.Read(data, ref p));
            foreach (int lv in t.QualityLimitLv)
            {
                pkt.Write(lv);
            }
            WriteCharacters(Tables.Heroes, pkt);
            pkt.Write((byte)0);
            pkt.Write((byte)0);
            WriteCharacters(Tables.Guards, pkt);
        }
    }
}
