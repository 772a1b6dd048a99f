#!/usr/bin/env python3
# Writes Resources/gameData.bytes from data/gameData.txt in the order GameDataLoader reads it.
# Little-endian. S: Int32 character count, then the ASCII characters. I: Int32. F: float32.
# B: Int32 0/1. L: Int32 count, then that many S. T: text data, Int32 line count, then S.
# File: the Header fields, Int32 record count, Int32 section count, then per type (in order of
# first appearance) S "com.gg.object.<Type>", Int32 count and the records' fields in FIELDS order.
import os, struct

FIELDS = {
	'Header': 'dbName:S dbCrc:S xpMultiplier:F gravity:F goldMultiplier:F playerMoveSpeed:F',
	'Ability': 'id:S name:S duration:I actDelay:F minTrainLevel:I maxSkill:I timerGroup:S iconId:I text:T'
		' msgActivate:S msgReceive:S animReady:S animAttack:S psReady:S psReadyMount:S psAttack:S'
		' psAttackMount:S psAttackType:I consumeItem:S healthCost:I manaCost:I abilityTarget:I range:F'
		' applyEvent:I type:I cooldown:I stackGroup:I reqWeapon:I reqStunned:B reqBehind:B reqBlocked:B'
		' reqParried:B reqStealth:B reqNoCombat:B canToggle:B psAttack2:S psAttackMount2:S psAttackType2:I'
		' camShake:I effectList:L',
	'AbilityGroup': 'id:S name:S abilityList:L dependencyList:L',
	'CharClass': 'id:S name:S bonusHpPerLevel:I abilityGroupList:L startingAbilityList:L',
	'Effect': 'id:S name:S type:I minPower:I maxPower:I reapply:B revertOnRemove:B effectData:S effectDataInt:I',
	'Faction': 'id:S name:S alignment:I opposing:S',
	'Item': 'id:S name:S slot:I power:I weaponSpeed:F stackSize:I totalCharges:I goldValue:I iconId:I'
		' isTwoHanded:B itemType:I modelName:S animReady:S animAttack:S range:F psAttackMode:S weight:F'
		' abilityId:S abilitySkill:I startQuestId:S effectList:L topicList:L',
	'Loot': 'id:S name:S minGold:I maxGold:I lootSlotList:L',
	'LootSlot': 'id:S name:S percent:I filterUnusable:B stackQuantity:I itemList:L',
	'Npc': 'id:S name:S minLevel:I maxLevel:I factionId:S moveSpeed:F str:I agi:I end:I intellect:I spi:I'
		' defense:I greeting:T greetingWarm:T taunt:T isMerchant:B isUnique:B lootId:S useInventoryWeapon:B'
		' modelName:S fireResist:I poisonResist:I alterationResist:I wrathResist:I iceResist:I isBoss:B'
		' moveStyle:I labels:S isHumanoid:B topicList:L questStartList:L questEndList:L scriptList:L',
	'Quest': 'id:S name:S goldValue:I prereqId:S minLevel:I itemOnAccept:S startText:T progressText:T'
		' endText:T xp:I factionValue:I minFaction:I maxTicks:I gameFlag:S journalEntry:T itemList:L goalList:L',
	'QuestGoal': 'id:S name:S goalType:I targetId:S quantity:I',
	'Recipe': 'id:S name:S itemId:S craftStation:I itemsRequired:L',
	'Tip': 'id:S name:S tipText:T tutorialOnly:B',
	'Title': 'id:S name:S factionId:S value:I',
	'Topic': 'id:S name:S text:T playerText:T recipeId:S abilityId:S goldCost:I minLevel:I maxLevel:I'
		' minFaction:I maxFaction:I alignment:I questPrereq:S startQuestId:S questActive:S questIncomplete:S'
		' gameFlag:S gameFlagReq:S topicPrereq:S factionValue:I scriptId:S reqHenchman:I topicList:L',
}
GRID_CELLS = 60  # an ability group's lists are padded with empty cells to the 12 x 5 grid

def S(v):
	b = v.encode('ascii')
	return struct.pack('<i', len(b)) + b

def L(v):
	return [x.strip() for x in v.split(',')] if v else []

def encode(kind, v):
	if kind == 'S': return S(v)
	if kind == 'I': return struct.pack('<i', int(v or 0))
	if kind == 'F': return struct.pack('<f', float(v or 0))
	if kind == 'B': return struct.pack('<i', 1 if v in ('1', 'true') else 0)
	if kind == 'T':
		t = v.replace('\\n', '\n')
		return struct.pack('<i', t.count('\n') + 1 if t else 0) + S(t)
	return struct.pack('<i', len(v)) + b''.join(S(x) for x in v)

def record(typ, rec):
	out = b''
	for f in FIELDS[typ].split():
		name, kind = f.split(':')
		v = rec.pop(name, '')
		if kind == 'L':
			v = L(v)
			if typ == 'AbilityGroup': v += [''] * (GRID_CELLS - len(v))
		out += encode(kind, v)
	if rec: raise SystemExit('%s: unknown fields %s' % (typ, list(rec)))
	return out

def main():
	here = os.path.dirname(os.path.abspath(__file__))
	records = []
	for line in open(os.path.join(here, 'gameData.txt'), encoding='ascii'):
		if not line.strip() or line.lstrip().startswith('#'): continue
		if not line[0].isspace():
			typ, _, rid = line.strip().partition(' ')
			records.append((typ, {'id': rid.strip()} if rid.strip() else {}))
		else:
			key, _, value = line.strip().partition('=')
			records[-1][1][key.strip()] = value.strip()
	header = record('Header', records.pop(0)[1])
	sections = {}
	for typ, rec in records: sections.setdefault(typ, []).append(record(typ, rec))
	out = header + struct.pack('<ii', len(records), len(sections))
	for typ, recs in sections.items():
		out += S('com.gg.object.' + typ) + struct.pack('<i', len(recs)) + b''.join(recs)
	open(os.path.join(here, '..', 'Resources', 'gameData.bytes'), 'wb').write(out)

main()
